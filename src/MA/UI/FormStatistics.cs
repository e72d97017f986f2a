using System;
using System.Windows.Forms;
using MA.Model;
using MA.Utility;

namespace MA.UI
{
    /// <summary>
    /// The backup's figures: the statistics kept in the configuration and the engine's live (or
    /// saved) figures; refreshed by the main window while it is shown.
    /// </summary>
    class FormStatistics : Form
    {
        private ListView list = new ListView();
        private BackupStatistics statistics;
        private IBackupStatusStatistics runningStatistics;
        private bool live;

        public FormStatistics()
        {
            Text = ResourceText.ProgramName + " - " + ResourceText.Statistics;
            ClientSize = new System.Drawing.Size(560, 420);
            list.Name = "listStatistics";
            list.View = View.Details;
            list.Dock = DockStyle.Fill;
            list.Columns.Add(ResourceText.StatisticName, 220);
            list.Columns.Add(ResourceText.StatisticValue, 320);
            Controls.Add(list);
            // Fires on both show and hide; UpdateStats returns at once while hidden.
            VisibleChanged += delegate { UpdateStats(live); };
        }

        /// <summary>
        /// Only stores the source; nothing is listed until the form becomes visible or UpdateStats
        /// runs.
        /// </summary>
        public void SetSource(BackupStatistics statistics, IBackupStatusStatistics runningStatistics, bool live)
        {
            this.statistics = statistics;
            this.runningStatistics = runningStatistics;
            this.live = live;
        }

        private void Add(string name, string value)
        {
            list.Items.Add(new ListViewItem(new string[] { name, value }));
        }

        private static string Date(DateTime date)
        {
            // DateTime's default value means never set and shows as empty.
            return date == new DateTime() ? "" : date.ToString();
        }

        /// <summary>
        /// Only a live source changes, so only a live source is read again while shown.
        /// </summary>
        public void UpdateStats(bool b)
        {
            // Hidden or without a source, nothing happens; a saved (not live) source is filled
            // once and then kept as is.
            if (!Visible || runningStatistics == null || (list.Items.Count > 0 && !live))
                return;
            // BeginUpdate holds off repainting until EndUpdate, so clearing and refilling the list
            // does not flicker.
            list.BeginUpdate();
            list.Items.Clear();
            Add(ResourceText.StatFilesBackedUp, runningStatistics.NumFilesBackedUp + "/" + runningStatistics.NumFiles);
            Add(ResourceText.StatFilesEverBackedUp, runningStatistics.NumFilesEverBackedUp.ToString());
            Add(ResourceText.StatBytesBackedUp, UnitsFormatting.GetFileSizeFormatted(runningStatistics.BytesBackedUp) + "/" +
                UnitsFormatting.GetFileSizeFormatted(runningStatistics.BytesBackedUp + runningStatistics.BytesToBackup));
            // The casts to long drop any fraction of a byte per second.
            Add(ResourceText.StatSpeed, UnitsFormatting.GetTransferSpeedFormatted((long)runningStatistics.CurrentBytesPerSec));
            Add(ResourceText.StatSpeedIntraTransfer, UnitsFormatting.GetTransferSpeedFormatted((long)runningStatistics.CurrentBytesPerSecIntraTransfer));
            Add(ResourceText.StatTimeToFinish, runningStatistics.TimeToFinishString);
            Add(ResourceText.StatBackupFolders, string.Join("; ", runningStatistics.BackupFolders));
            Add(ResourceText.StatExcludeFolders, string.Join("; ", runningStatistics.ExcludeFolders));
            Add(ResourceText.StatSessionStart, Date(statistics.dateBackupSessionStart));
            Add(ResourceText.StatFilesTransferred, statistics.numFilesActuallyTransferred.ToString());
            Add(ResourceText.StatFilesAlreadyThere, statistics.numFilesAlreadyHaveit.ToString());
            Add(ResourceText.StatFilesFailed, statistics.numFilesFailed.ToString());
            Add(ResourceText.StatSegmentsSent, statistics.numSegmentsPhysicallySent.ToString());
            Add(ResourceText.StatSegmentsFailed, statistics.numSegmentsFailed.ToString());
            Add(ResourceText.StatCrawlingStarted, Date(statistics.dateCrawlingLastStarted));
            Add(ResourceText.StatCrawlingFinished, Date(statistics.dateCrawlingLastFinished));
            list.EndUpdate();
        }
    }
}
