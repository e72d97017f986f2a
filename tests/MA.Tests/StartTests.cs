using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using MA.Model;
using MA.UI;
using MA.Utility;
using Xunit;

namespace MA.Tests
{
    [Collection("Program")]
    public class StartTests
    {
        private ProgramFixture program;

        public StartTests(ProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public void ConfigurationSurvivesSavingWithAnEncryptedPasswordAndIsMissingWithoutAFile()
        {
            string file = Path.Combine(Configuration.UserDataFolder, "configuration.dat");
            Configuration.Instance.FoldersToBackup = new BackupFoldersMap { "/home/a", "/home/b" };
            Configuration.Instance.ExcludeFolders = new BackupFoldersMap { "/home/a/cache" };
            Configuration.Instance.PassWord = "secret";
            Configuration.Instance.Serialize();
            // The password must appear in the file in neither UTF-16 nor UTF-8.
            Assert.Equal(-1, Encoding.Unicode.GetString(File.ReadAllBytes(file)).IndexOf("secret"));
            Assert.Equal(-1, Encoding.UTF8.GetString(File.ReadAllBytes(file)).IndexOf("secret"));

            // Clearing the password proves the value read back came from the file.
            Configuration.Instance.PassWord = "";
            Configuration.Instance.DeSerialize();
            Assert.Equal("secret", Configuration.Instance.PassWord);
            Assert.Equal(new[] { "/home/a", "/home/b" }, Configuration.Instance.FoldersToBackup.ToArray());
            Assert.Equal(new[] { "/home/a/cache" }, Configuration.Instance.ExcludeFolders.ToArray());

            File.Delete(file);
            // DeSerialize does not fall back to defaults when the file is gone; it throws
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(delegate { Configuration.Instance.DeSerialize(); });
            // The file is written again, because later tests and StartProgram copy it.
            Configuration.Instance.Serialize();
        }

        /// <summary>
        /// A second program, started as the user starts it, with its own user data: the saved
        /// configuration of the tests' account and the trust of the stand-in's certificate.
        /// </summary>
        static Process StartProgram(string home, string arguments)
        {
            string userData = Path.Combine(home, "Bramevio");
            Directory.CreateDirectory(userData);
            Configuration.Instance.UserName = "tester";
            Configuration.Instance.PassWord = "secret";
            Configuration.Instance.Serialize();
            File.Copy(Path.Combine(Configuration.UserDataFolder, "configuration.dat"), Path.Combine(userData, "configuration.dat"));
            // XDG_CONFIG_HOME moves the child's ApplicationData to home. Mono's .mono folder,
            // which holds the certificate trust, is copied there so the child keeps it.
            CopyFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono"), Path.Combine(home, ".mono"));
            string output = Path.GetDirectoryName(typeof(StartTests).Assembly.Location);
            string config = Path.Combine(output, "MA.exe.config");
            // The config file is rewritten in place. After the first run no empty value is left,
            // so later runs change nothing.
            File.WriteAllText(config, File.ReadAllText(config).Replace("<value></value>", "<value>localhost/</value>"));

            ProcessStartInfo start = new ProcessStartInfo("mono", "MA.exe " + arguments);
            start.WorkingDirectory = output;
            start.UseShellExecute = false;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            // stubs/bin comes first in PATH, so the child finds those programs before any
            // installed ones.
            start.EnvironmentVariables["PATH"] = Path.Combine(StandIn.RepoRoot, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            return Process.Start(start);
        }

        /// <summary>
        /// The program started as the shell extension starts it: the file ends up at the stand-in.
        /// </summary>
        [Fact]
        public void StartWithSendFileUploadsThatFile()
        {
            string folder = TestFolders.Fresh("commandline");
            string path = Path.Combine(folder, "sent from the shell.txt");
            File.WriteAllText(path, "sent " + Guid.NewGuid());
            Configuration.Instance.FoldersToBackup = new BackupFoldersMap();
            // The path holds spaces, so it is quoted as a single argument.
            using (Process child = StartProgram(TestFolders.Fresh("commandline-home"), "sendFile \"" + path + "\""))
            {
                string stored = StandIn.StoredFile("tester", path);
                // The content holds a fresh Guid, so comparing content rules out a file stored by
                // an earlier run.
                bool uploaded = ProgramFixture.WaitFor(delegate { return File.Exists(stored) && File.ReadAllText(stored) == File.ReadAllText(path); }, 60);
                // The child is killed before the assert, so a failure does not leave it running.
                child.Kill();
                Assert.True(uploaded, "the stand-in did not get " + path);
            }
        }

        /// <summary>
        /// The last exit left a backup running with a file waiting: the next start, not yet the full
        /// launch, goes on while the status watch ticks.
        /// </summary>
        [Fact]
        public void StartAfterAnExitDuringABackupKeepsRunning()
        {
            string folder = TestFolders.Fresh("pending");
            string path = Path.Combine(folder, "pending.doc");
            File.WriteAllText(path, "pending");
            Configuration.Instance.FoldersToBackup = new BackupFoldersMap { folder };
            string home = TestFolders.Fresh("pending-home");
            string userData = Path.Combine(home, "Bramevio");
            Directory.CreateDirectory(userData);
            BackupLog log = new BackupLog();
            // The saved log ends in a Running cycle and the saved queue holds one file: the state
            // an exit during a backup leaves.
            log.BackupBegun();
            Assert.Equal(BackupCycle.BackupRunningStatus.Running, log.CurrentStatus);
            Serializer<List<BackupCycle>>.Serialize(log.BackupCycles, Path.Combine(userData, "backupResultsLog.dat"));
            BackupQueueSignalled queue = new BackupQueueSignalled();
            queue.Add(new BackupFileInfo { path = path, size = 7, lastModified = File.GetLastWriteTime(path), score = 1 });
            queue.Serialize(Path.Combine(userData, "backupQueue.dat"), false);
            using (Process child = StartProgram(home, ""))
            {
                // The program must still be running after six seconds of status ticks.
                Thread.Sleep(6000);
                bool running = !child.HasExited;
                if (running)
                    child.Kill();
                Assert.True(running, "the program ended at its start");
            }
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        [Fact]
        public void TrayMenuComesBackAfterNotificationsWereMutedTwice()
        {
            System.Windows.Forms.ContextMenu menu = program.OnUI(delegate
            {
                MA.UI.NotifyIcon tray = ProgramFixture.Field<MA.UI.NotifyIcon>(program.Controller, "notifyIcon");
                // Muting twice in a row, then unmuting, must still leave a context menu.
                tray.NotificationsActive = false;
                tray.NotificationsActive = false;
                tray.NotificationsActive = true;
                return ProgramFixture.Field<System.Windows.Forms.NotifyIcon>(tray, "maNotifyIcon").ContextMenu;
            });
            Assert.NotNull(menu);
        }

        [Fact]
        public void MainWindowStatusFollowsTheResultLog()
        {
            string status = program.OnUI(delegate
            {
                object uiStatus = ProgramFixture.Field<object>(program.Controller.mainForm, "uiStatus");
                Func<string> text = delegate { return (string)uiStatus.GetType().GetField("statusText").GetValue(uiStatus); };
                // Each ResultLog event sets the status text in turn, and label1 must show the last
                // one.
                ResultLog.Instance.OnBackupSuspended();
                string suspended = text();
                ResultLog.Instance.OnLogUpdateStatus("/nowhere/file.txt", ResultCode.Success, ErrorLevel.Success);
                string inProgress = text();
                ResultLog.Instance.OnBackupComplete();
                return suspended + "|" + inProgress + "|" + text() + "|" + ProgramFixture.Field<System.Windows.Forms.Label>(program.Controller.mainForm, "label1").Text;
            });
            Assert.Equal(ResourceText.Suspended + "|" + ResourceText.BackupInProgress + "|" + ResourceText.BackupComplete + "|" + ResourceText.BackupComplete, status);
        }
    }
}
