using System.IO;
using System.Windows.Forms;
using MA.Model;
using MA.Model.Network;
using MA.UI;
using Xunit;

namespace MA.Tests
{
    /// <summary>
    /// Every test in the "Program" collection shares the fixture and runs one at a time under
    /// xUnit. They all change Configuration.Instance and BackupQueueManager.Instance, so running
    /// them in parallel would mix up their state.
    /// </summary>
    [Collection("Program")]
    public class ToolsTests
    {
        private ProgramFixture program;
        private string failed;
        private string backedUp;

        /// <summary>
        /// Two queued files: one whose transfer failed, one backed up.
        /// </summary>
        public ToolsTests(ProgramFixture program)
        {
            this.program = program;
            // Controller calls go through OnUI so they run on the UI thread, before the queue
            // below is rebuilt.
            program.OnUI(delegate { program.Controller.Suspend(); });
            string folder = TestFolders.Fresh("tools");
            failed = Path.Combine(folder, "failed.doc");
            backedUp = Path.Combine(folder, "saved.doc");
            File.WriteAllText(failed, "failed");
            File.WriteAllText(backedUp, "saved");
            // Set the folder as the only backup root with no exclusions before RestartBackup and
            // SetupExcludedFolders, so those two read these settings and both files qualify.
            Configuration.Instance.FoldersToBackup = new BackupFoldersMap { folder };
            Configuration.Instance.ExcludeFolders = new BackupFoldersMap();
            BackupQueueManager engine = BackupQueueManager.Instance;
            engine.RestartBackup();
            FilesToBackupSelectionPolicy.SetupExcludedFolders();
            engine.DoAddFile(failed, false);
            engine.DoAddFile(backedUp, false);
            // After this, one file has a failure and one has a success, which is what the "1/2"
            // statistics row expects.
            BackupFileInfo failure = engine.FindFile(failed);
            failure.SetResult(ResultCode.ErrNetTransfer);
            engine.Update(failure);
            BackupFileInfo success = engine.FindFile(backedUp);
            success.SetResult(ResultCode.Success);
            engine.PushAtTheEnd(success, true);
        }

        /// <summary>
        /// Forms left open by earlier tests can match the same control name, so only a visible form
        /// counts. Returns null when none matches, and the cast throws if the control is not a
        /// ListView.
        /// </summary>
        static ListView FindList(string name)
        {
            foreach (Form form in Application.OpenForms)
            {
                Control[] found = form.Controls.Find(name, true);
                if (found.Length > 0 && form.Visible)
                    return (ListView)found[0];
            }
            return null;
        }

        [Fact]
        public void FailuresReportListsTheFailedFileWithItsResult()
        {
            // The handler runs and the list is read inside one OnUI call, so the form is still
            // open and is touched only on the UI thread.
            string rows = program.OnUI(delegate
            {
                program.CallHandler("showFailuresReportToolStripMenuItem_Click");
                string text = "";
                foreach (ListViewItem item in FindList("listFailures").Items)
                    text += item.SubItems[0].Text + "=" + item.SubItems[1].Text + ";";
                return text;
            });
            Assert.Equal(failed + "=" + EventLog.GetResultCodeString(ResultCode.ErrNetTransfer, 1) + ";", rows);
        }

        [Fact]
        public void StatisticsFollowTheEngineCounts()
        {
            // 1536 bytes is 1.5 Kb. The expected text is built with the same format so the decimal
            // separator follows the current culture.
            Assert.Equal(1.5.ToString(".#") + " Kb", MA.Utility.UnitsFormatting.GetFileSizeFormatted(1536));
            string before = program.OnUI(delegate
            {
                program.CallHandler("toolStripMenuItemStatistics_Click");
                return FindList("listStatistics").Items[0].SubItems[1].Text;
            });
            Assert.Equal("1/2", before);

            // Marking the failed file as a success should move the row from "1/2" to "2/2". The
            // form refreshes later, so the value is polled with a limit of 10.
            BackupFileInfo fixedFile = BackupQueueManager.Instance.FindFile(failed);
            fixedFile.SetResult(ResultCode.Success);
            BackupQueueManager.Instance.PushAtTheEnd(fixedFile, true);
            program.OnUI(delegate { program.Controller.ShowForm(); program.Controller.ToggleActive(); });
            Assert.True(ProgramFixture.WaitFor(delegate
            {
                return program.OnUI(delegate { return FindList("listStatistics").Items[0].SubItems[1].Text; }) == "2/2";
            }, 10));
        }

        [Fact]
        public void VersionCheckTellsANewerBuildFromTheSame()
        {
            // A build one above BuildNumber counts as newer, and an equal build does not.
            StandIn.Post("/_test/version", "build=" + (BuildConfiguration.BuildNumber + 1) + "&url=https://localhost/apps.cloudstore.example/setup&action=");
            Assert.True(new CheckNewVersion().FetchUpdate());
            StandIn.Post("/_test/version", "build=" + BuildConfiguration.BuildNumber + "&url=&action=");
            Assert.False(new CheckNewVersion().FetchUpdate());
            // Sets the build back to 0 so later tests are not offered an update.
            StandIn.Post("/_test/version", "build=0&url=&action=");
        }

        [Fact]
        public void VersionCheckAskedWhileTheServiceIsDownSaysItWasNotReached()
        {
            // Start runs in finally, so later tests get the service back even when an assertion
            // fails.
            StandIn.Stop();
            try
            {
                program.CallHandler("cheToolStripMenuItem_Click");
                string shown = null;
                // The message box appears later, off this call. A null from AnswerMessageBox
                // counts as no box yet, and the second wait checks that no further box follows.
                Assert.True(ProgramFixture.WaitFor(delegate { return (shown = program.AnswerMessageBox(DialogResult.OK)) != null; }, 30));
                Assert.Equal(EventLog.GetResultCodeString(ResultCode.NoInternet, ErrorLevel.Yellow), shown);
                Assert.True(ProgramFixture.WaitFor(delegate { return program.AnswerMessageBox(DialogResult.OK) == null; }, 10));
            }
            finally
            {
                StandIn.Start();
            }
        }

        [Fact]
        public void ScheduleRoundTripsThroughTheConfiguration()
        {
            program.OnUI(delegate
            {
                MELRONIX.UI.Scheduling dialog = new MELRONIX.UI.Scheduling();
                dialog.Show();
                // The selected index is cast straight to ScheduleMode below, so index 2 is Daily
                // and index 4 is Monthly.
                ProgramFixture.Field<ComboBox>(dialog, "comboScheduleMode").SelectedIndex = 2;
                ProgramFixture.Field<TextBox>(dialog, "textBoxBackupStarts").Text = "10:30";
                ProgramFixture.Field<ComboBox>(dialog, "comboBackupLength").SelectedIndex = 2;
                ProgramFixture.Field<Button>(dialog, "button1").PerformClick();
            });
            // Saving and reloading makes the assertions read the stored schedule, not just the
            // values in memory.
            Configuration.Instance.Serialize();
            Configuration.Instance.DeSerialize();
            MELRONIX.Model.SchedulingInfoManaged schedule = program.Controller.GetSchedulingInfo();
            Assert.Equal(MELRONIX.Model.ScheduleMode.Daily, schedule.scheduleMode);
            Assert.Equal(10, schedule.startHour);
            Assert.Equal(30, schedule.startMinute);
            Assert.Equal(2, schedule.hoursToRunBackup);

            MELRONIX.Model.ScheduleMode shown = program.OnUI(delegate
            {
                MELRONIX.UI.Scheduling dialog = new MELRONIX.UI.Scheduling();
                dialog.Show();
                ProgramFixture.Field<ComboBox>(dialog, "comboScheduleMode").SelectedIndex = 4;
                ProgramFixture.Field<ComboBox>(dialog, "comboBoxDayOfWeekMonth").SelectedIndex = 14;
                ProgramFixture.Field<Button>(dialog, "button1").PerformClick();
                // The reopened dialog is never shown. Its combo already holds the saved mode once
                // the constructor has run.
                MELRONIX.UI.Scheduling reopened = new MELRONIX.UI.Scheduling();
                MELRONIX.Model.ScheduleMode mode = (MELRONIX.Model.ScheduleMode)ProgramFixture.Field<ComboBox>(reopened, "comboScheduleMode").SelectedIndex;
                reopened.Dispose();
                return mode;
            });
            Assert.Equal(MELRONIX.Model.ScheduleMode.Monthly, shown);
            Assert.Equal(14, program.Controller.GetSchedulingInfo().startDayOfTheMonth);
        }

        /// <summary>
        /// The live drive's folder shortcut: target.lnk starts with the shell link header, byte for
        /// byte, 0xC0 and 0x81 included.
        /// </summary>
        [Fact]
        public void FolderShortcutLinkStartsWithTheShellLinkHeader()
        {
            string folder = TestFolders.Fresh("shortcut");
            ZALNENOR.Sharepoint.Utils.CreateSPSShortcut(folder + Path.DirectorySeparatorChar, "http://dav.example", "Site");
            // The "\\" separator ties this path to Windows.
            byte[] link = File.ReadAllBytes(Path.Combine(folder, "Site") + "\\target.lnk");
            byte[] header = new byte[] { 0x4C, 0, 0, 0, 1, 0x14, 2, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46, 0x81 };
            // Only the first 21 bytes are compared, one for each header byte.
            Assert.Equal(header, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(link, header.Length)));
        }
    }
}
