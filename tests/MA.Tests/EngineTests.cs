using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MA.Model;
using MA.UI;
using Xunit;

namespace MA.Tests
{
    /// <summary>
    /// Tests in the "Program" collection run one at a time and share the ProgramFixture. They must,
    /// because they all change the singletons BackupQueueManager.Instance and
    /// Configuration.Instance.
    /// </summary>
    [Collection("Program")]
    public class EngineTests
    {
        private ProgramFixture program;
        private string root;

        /// <summary>
        /// A tree of two documents, a picture, a temporary file and an excluded folder, crawled by
        /// the program's engine from an empty queue, with nothing uploading.
        /// </summary>
        public EngineTests(ProgramFixture program)
        {
            this.program = program;
            // The controller is suspended before the queue is rebuilt, so no file is uploaded
            // while the crawl runs and the counts asserted below stay put.
            program.OnUI(delegate { program.Controller.Suspend(); });
            root = TestFolders.Fresh("engine");
            Directory.CreateDirectory(Path.Combine(root, "docs"));
            Directory.CreateDirectory(Path.Combine(root, "private"));
            File.WriteAllText(Path.Combine(root, "docs", "report.doc"), "report");
            File.WriteAllText(Path.Combine(root, "docs", "notes.txt"), "notes");
            File.WriteAllText(Path.Combine(root, "holiday.jpg"), "picture");
            File.WriteAllText(Path.Combine(root, "scratch.tmp"), "temporary");
            File.WriteAllText(Path.Combine(root, "private", "secret.doc"), "secret");
            // Configuration is shared between tests, so the folders are set again here. Clearing
            // ExtensionsLowered undoes what LoweringAnExtensionMovesItsFilesDown stores, which
            // would otherwise change the dispatch order.
            Configuration.Instance.FoldersToBackup = new BackupFoldersMap { root };
            Configuration.Instance.ExcludeFolders = new BackupFoldersMap { Path.Combine(root, "private") };
            Configuration.Instance.ExtensionsLowered.Clear();
            BackupQueueManager engine = BackupQueueManager.Instance;
            // The queue is emptied before Initialize and the crawl, so files from earlier tests
            // never add to the count of 3.
            engine.RestartBackup();
            engine.Initialize(false, true);
            engine.SpawnInitialCrawling();
            // The crawl runs in the background, so the test polls for it. Three files are queued:
            // report.doc, notes.txt and holiday.jpg. secret.doc sits under the excluded folder and
            // scratch.tmp is not selected.
            Assert.True(ProgramFixture.WaitFor(delegate { return engine.NumFiles == 3 && !engine.IsCrawling; }, 30), "crawl queued " + engine.NumFiles);
        }

        string PathOf(params string[] parts)
        {
            return Path.Combine(root, Path.Combine(parts));
        }

        [Fact]
        public void CrawlQueuesTheSelectedFilesAndNotTheExcludedOnes()
        {
            BackupQueueManager engine = BackupQueueManager.Instance;
            Assert.NotNull(engine.FindFile(PathOf("docs", "report.doc")));
            Assert.NotNull(engine.FindFile(PathOf("docs", "notes.txt")));
            Assert.NotNull(engine.FindFile(PathOf("holiday.jpg")));
            Assert.Null(engine.FindFile(PathOf("private", "secret.doc")));
            Assert.Null(engine.FindFile(PathOf("scratch.tmp")));
            // Index 0 is the file dispatched first, and report.doc ranks above the other two.
            Assert.Equal(PathOf("docs", "report.doc"), engine.GetNextFileToDispatch(0).path);
        }

        [Fact]
        public void CountsAndProgressFollowFilesBackedUp()
        {
            BackupQueueManager engine = BackupQueueManager.Instance;
            engine.PushAtTheEnd(engine.FindFile(PathOf("docs", "report.doc")), true);
            // The same file is pushed twice but counts as backed up once.
            engine.PushAtTheEnd(engine.FindFile(PathOf("docs", "report.doc")), true);

            // The 2 Documents are report.doc and notes.txt, and 1 of them is backed up: 1 of 2
            // gives 50. Media has nothing backed up, so 0. Overall 1 of 3 is 33.3, asserted as 33.
            // That leaves 2 to back up, and the message reads "1/3".
            Assert.Equal(2, engine.GetFileClassCount(FileClass.Documents));
            Assert.Equal(1, engine.GetFileClassCountBackedup(FileClass.Documents));
            Assert.Equal(50, engine.GetBackupProgress(FileClass.Documents));
            Assert.Equal(0, engine.GetBackupProgress(FileClass.Media));
            Assert.Equal(33, engine.GetBackupProgress());
            Assert.Equal(2, engine.NumToBackup);
            Assert.Equal("1/3 " + MA.UI.ResourceText.Files, engine.GetBackupProgressStatMessage(true));
        }

        [Fact]
        public void ValidateBackupDropsADeletedFile()
        {
            File.Delete(PathOf("docs", "notes.txt"));
            BackupQueueManager.Instance.ValidateBackup();
            Assert.Null(BackupQueueManager.Instance.FindFile(PathOf("docs", "notes.txt")));
            // The deleted file leaves the queue, so 3 files become 2.
            Assert.Equal(2, BackupQueueManager.Instance.NumFiles);
        }

        [Fact]
        public void QueueSurvivesCloseAndInitialize()
        {
            BackupQueueManager engine = BackupQueueManager.Instance;
            engine.PushAtTheEnd(engine.FindFile(PathOf("holiday.jpg")), true);
            // OnClose saves the queue and RestartBackup empties it in memory. Initialize(true,
            // false) then reloads the saved queue, including the backed-up state of holiday.jpg.
            engine.OnClose();
            engine.RestartBackup();
            Assert.Equal(0, engine.NumFiles);

            engine.Initialize(true, false);
            Assert.Equal(3, engine.NumFiles);
            Assert.Equal(1, engine.NumFilesEverBackedUp);
            Assert.True(engine.FindFile(PathOf("holiday.jpg")).WasEverBackedUp());
            Assert.NotNull(engine.FindFile(PathOf("docs", "report.doc")));
        }

        /// <summary>
        /// Configuration from the main window, as the user uses it: the docs folder unchecked in
        /// the wizard, then Finish.
        /// </summary>
        [Fact]
        public void FolderUncheckedInConfigurationLeavesTheQueueAtOnce()
        {
            BackupQueueManager engine = BackupQueueManager.Instance;
            long documents = -1;
            // The wizard is opened with BeginInvoke because it does not return until Finish is
            // pressed. The polling below presses it through OnUI while the wizard is open.
            IAsyncResult configured = program.Controller.mainForm.BeginInvoke(new MethodInvoker(delegate
            {
                program.Controller.OpenWizard(false);
                documents = engine.GetFileClassCount(FileClass.Documents);
            }));
            Assert.True(ProgramFixture.WaitFor(delegate
            {
                return program.OnUI(delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // Only a Wizard form is searched, and its tree nodes are found by the
                        // folder's full path.
                        TreeNode[] docs = form is Wizard ? ((TreeView)form.Controls.Find("treeFolders", true)[0]).Nodes.Find(PathOf("docs"), true) : new TreeNode[0];
                        if (docs.Length == 0)
                            continue;
                        docs[0].Checked = false;
                        ((Button)form.Controls.Find("buttonNext", true)[0]).PerformClick();
                        return true;
                    }
                    return false;
                });
            }, 10), "no wizard showed the docs folder");
            Assert.True(configured.AsyncWaitHandle.WaitOne(30000));
            Assert.Contains(PathOf("docs"), Configuration.Instance.ExcludeFolders);
            // documents is read as soon as OpenWizard returns. A 0 here means the docs files left
            // the queue during configuration itself, not in a later crawl.
            Assert.Equal(0, documents);
            Assert.Null(engine.FindFile(PathOf("docs", "report.doc")));
            Assert.NotNull(engine.FindFile(PathOf("holiday.jpg")));
        }

        /// <summary>
        /// Exit before the full launch: the start only did the light initialization, so the queue
        /// it would save was never loaded.
        /// </summary>
        [Fact]
        public void ExitBeforeTheFullLaunchLeavesTheSavedQueue()
        {
            // A fully loaded queue is saved first, so the file holds a known content to compare
            // against.
            string saved = Path.Combine(Configuration.UserDataFolder, "backupQueue.dat");
            BackupQueueManager.Instance.OnClose();
            BackupQueueManager.Instance.Initialize(true, false);
            byte[] before = File.ReadAllBytes(saved);

            // The constructor is not public, so Activator is passed true to reach it. This gives
            // an engine apart from Instance that only does the light initialization.
            BackupQueueManager started = (BackupQueueManager)Activator.CreateInstance(typeof(BackupQueueManager), true);
            started.Initialize(false, false);
            started.OnClose();
            // Closing the lightly initialized engine must leave the saved bytes exactly as they
            // were.
            Assert.Equal(before, File.ReadAllBytes(saved));
        }

        /// <summary>
        /// Options, Restart backup, Yes, while the backup runs: the queue is forgotten and the chosen
        /// folders are crawled again, by the engine that the restart launches; the window's status,
        /// Suspended while it restarts, says it runs before any file has a result.
        /// </summary>
        [Fact]
        public void RestartBackupCrawlsTheChosenFoldersAgain()
        {
            BackupQueueManager engine = BackupQueueManager.Instance;
            string status = null;
            // The setup suspended the controller, so it is toggled back to running before the
            // restart.
            program.OnUI(delegate { program.Controller.ToggleActive(); });
            // RestartBackup asks for confirmation in a message box that blocks the UI thread. It
            // is posted, and the answer comes from the test thread.
            IAsyncResult restarted = program.Controller.mainForm.BeginInvoke(new MethodInvoker(delegate
            {
                program.Controller.RestartBackup();
                // The timer handler is called directly, so the status is read right after the
                // restart and before any file has a result.
                program.CallHandler("timerRefreshBackupStatus_Tick");
                status = ProgramFixture.Field<Label>(program.Controller.mainForm, "label1").Text;
            }));
            Assert.True(ProgramFixture.WaitFor(delegate { return program.AnswerMessageBox(DialogResult.Yes) != null; }, 10));
            Assert.True(restarted.AsyncWaitHandle.WaitOne(30000));
            Assert.Equal(ResourceText.BackupInProgress, status);
            Assert.True(ProgramFixture.WaitFor(delegate { return engine.NumFiles == 3 && !engine.IsCrawling; }, 30), "queued after the restart: " + engine.NumFiles);
            object runningState = ProgramFixture.Field<object>(program.Controller, "runningStateManager");
            // A single handler on OnStateChanged shows the restart did not subscribe the state
            // manager a second time.
            Assert.Single(ProgramFixture.Field<Delegate>(runningState, "OnStateChanged").GetInvocationList());
        }

        /// <summary>
        /// A folder that the file system monitor reports changed is crawled again; that pass is
        /// not the full crawl whose end dates the next one.
        /// </summary>
        [Fact]
        public void ChangedFolderIsCrawledWithoutCountingAsAFullCrawl()
        {
            BackupQueueManager engine = BackupQueueManager.Instance;
            DateTime finished = DateTime.Now;
            // Setting the last full crawl date to a known value lets the test see whether the
            // changed-folder pass moves it.
            Configuration.Instance.BackupStatistics.dateCrawlingLastFinished = finished;
            File.WriteAllText(PathOf("docs", "changed.doc"), "changed");
            Assert.True(engine.Crawler.CrawlFolderThatChanged(PathOf("docs"), true));
            Assert.True(ProgramFixture.WaitFor(delegate { return engine.FindFile(PathOf("docs", "changed.doc")) != null; }, 30));
            // WaitFor must time out: in 5 the date never changes.
            Assert.False(ProgramFixture.WaitFor(delegate { return Configuration.Instance.BackupStatistics.dateCrawlingLastFinished != finished; }, 5));
        }

        [Fact]
        public void LoweringAnExtensionMovesItsFilesDown()
        {
            BackupQueueManager engine = BackupQueueManager.Instance;
            Assert.Equal(".doc", Path.GetExtension(engine.GetNextFileToDispatch(0).path));
            // The extension is passed in upper case and stored lower-cased as ".doc" with the
            // value 1.
            engine.LowerExtensionPriority(".DOC");
            Assert.Equal(1, Configuration.Instance.ExtensionsLowered[".doc"]);
            Assert.Equal(PathOf("docs", "notes.txt"), engine.GetNextFileToDispatch(0).path);
            // With .doc lowered, notes.txt comes first and report.doc drops to index 2, the last
            // of the three.
            Assert.Equal(PathOf("docs", "report.doc"), engine.GetNextFileToDispatch(2).path);
        }
    }
}
