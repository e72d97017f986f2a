using System;
using System.Diagnostics;
using System.IO;
using System.Text;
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
            Assert.Equal(-1, Encoding.Unicode.GetString(File.ReadAllBytes(file)).IndexOf("secret"));
            Assert.Equal(-1, Encoding.UTF8.GetString(File.ReadAllBytes(file)).IndexOf("secret"));

            Configuration.Instance.PassWord = "";
            Configuration.Instance.DeSerialize();
            Assert.Equal("secret", Configuration.Instance.PassWord);
            Assert.Equal(new[] { "/home/a", "/home/b" }, Configuration.Instance.FoldersToBackup.ToArray());
            Assert.Equal(new[] { "/home/a/cache" }, Configuration.Instance.ExcludeFolders.ToArray());

            File.Delete(file);
            Assert.Throws<FileNotFoundException>(delegate { Configuration.Instance.DeSerialize(); });
            Configuration.Instance.Serialize();
        }

        /// <summary>
        /// The program started as the shell extension starts it, with its own user data (the saved
        /// configuration and the trust of the stand-in's certificate): the file ends up at the
        /// stand-in.
        /// </summary>
        [Fact]
        public void StartWithSendFileUploadsThatFile()
        {
            string folder = TestFolders.Fresh("commandline");
            string path = Path.Combine(folder, "sent from the shell.txt");
            File.WriteAllText(path, "sent " + Guid.NewGuid());
            string home = TestFolders.Fresh("commandline-home");
            string userData = Path.Combine(home, "Bramevio");
            Directory.CreateDirectory(userData);
            Configuration.Instance.UserName = "tester";
            Configuration.Instance.PassWord = "secret";
            Configuration.Instance.FoldersToBackup = new BackupFoldersMap();
            Configuration.Instance.Serialize();
            File.Copy(Path.Combine(Configuration.UserDataFolder, "configuration.dat"), Path.Combine(userData, "configuration.dat"));
            CopyFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono"), Path.Combine(home, ".mono"));
            string output = Path.GetDirectoryName(typeof(StartTests).Assembly.Location);
            string config = Path.Combine(output, "MA.exe.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("<value></value>", "<value>localhost/</value>"));

            ProcessStartInfo start = new ProcessStartInfo("mono", "MA.exe sendFile \"" + path + "\"");
            start.WorkingDirectory = output;
            start.UseShellExecute = false;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            start.EnvironmentVariables["PATH"] = Path.Combine(StandIn.RepoRoot, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            using (Process child = Process.Start(start))
            {
                string stored = StandIn.StoredFile("tester", path);
                bool uploaded = ProgramFixture.WaitFor(delegate { return File.Exists(stored) && File.ReadAllText(stored) == File.ReadAllText(path); }, 60);
                child.Kill();
                Assert.True(uploaded, "the stand-in did not get " + path);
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
        public void MainWindowStatusFollowsTheResultLog()
        {
            string status = program.OnUI(delegate
            {
                object uiStatus = ProgramFixture.Field<object>(program.Controller.mainForm, "uiStatus");
                Func<string> text = delegate { return (string)uiStatus.GetType().GetField("statusText").GetValue(uiStatus); };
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
