using System.Windows.Forms;
using MA.Model;
using MA.Utility;

namespace MA.UI
{
    /// <summary>
    /// The files whose last attempt failed, with the result of each, read again each time the
    /// window is shown; its button opens the statistics.
    /// </summary>
    class ResultsList : Form
    {
        /// <summary>
        /// Must be set before the button is pressed: the click handler uses it without a null
        /// check.
        /// </summary>
        public Subwindow<FormStatistics> statisticsWindow;
        private ListView list = new ListView();

        public ResultsList()
        {
            Text = ResourceText.ProgramName + " - " + ResourceText.FailuresReport;
            ClientSize = new System.Drawing.Size(700, 400);
            list.Name = "listFailures";
            list.View = View.Details;
            list.Dock = DockStyle.Fill;
            // The column order must match the order of the strings each row gets in Reload.
            list.Columns.Add(ResourceText.ColumnFile, 320);
            list.Columns.Add(ResourceText.ColumnResult, 180);
            list.Columns.Add(ResourceText.ColumnLastAttempt, 120);
            list.Columns.Add(ResourceText.ColumnSize, 70);
            Button buttonStatistics = new Button();
            buttonStatistics.Text = ResourceText.Statistics;
            buttonStatistics.Dock = DockStyle.Bottom;
            buttonStatistics.Click += delegate
            {
                statisticsWindow.SubForm.SetSource(Configuration.Instance.BackupStatistics, new BackupStatusStatistics(), true);
                statisticsWindow.Show();
            };
            Controls.Add(list);
            Controls.Add(buttonStatistics);
            // Reloading on every show keeps the list current; hiding does not clear it.
            VisibleChanged += delegate { if (Visible) Reload(); };
        }

        private void Reload()
        {
            // BeginUpdate and EndUpdate hold repainting until all rows are in, so a long report
            // draws once.
            list.BeginUpdate();
            list.Items.Clear();
            foreach (BackupStatus status in BackupQueueManager.Instance.GetFailuresReport())
            {
                list.Items.Add(new ListViewItem(new string[] { status.FileName, status.ResultCodeText,
                    status.LastFailedAttempt.ToString(), UnitsFormatting.GetFileSizeFormatted(status.FileSize) }));
            }
            list.EndUpdate();
        }
    }
}
