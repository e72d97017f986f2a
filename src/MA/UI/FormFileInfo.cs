using System;
using System.Drawing;
using System.Windows.Forms;
using MA.Model;
using MA.Utility;

namespace MA.UI
{
    /// <summary>
    /// The details of one queued file, with buttons to open it, to step through the log's files
    /// and to close the pane.
    /// </summary>
    class FormFileInfo : UserControl
    {
        public delegate void VoidDelegate();
        public delegate void PathDelegate(string path);

        public event PathDelegate OnOpenRequested;
        public event VoidDelegate OnCurrentSelected;
        public event VoidDelegate OnPreviousSelected;
        public event VoidDelegate OnNextSelected;
        public event VoidDelegate OnCloseRequested;

        /// <summary>
        /// While set, each file the log reports is shown; otherwise only a file the user picked.
        /// </summary>
        public bool TrackCurrentFile;

        private BackupFileInfo fileInfo;
        private Label labelDetails = new Label();
        private FlowLayoutPanel buttons = new FlowLayoutPanel();

        public FormFileInfo()
        {
            buttons.Dock = DockStyle.Top;
            buttons.AutoSize = true;
            // Each handler tests for subscribers itself; Open does nothing while no file is shown.
            AddButton(ResourceText.Open, delegate { if (fileInfo != null && OnOpenRequested != null) OnOpenRequested(fileInfo.path); });
            AddButton("|<", delegate { if (OnCurrentSelected != null) OnCurrentSelected(); });
            AddButton("<", delegate { if (OnPreviousSelected != null) OnPreviousSelected(); });
            AddButton(">", delegate { if (OnNextSelected != null) OnNextSelected(); });
            AddButton("X", delegate { if (OnCloseRequested != null) OnCloseRequested(); });
            labelDetails.Dock = DockStyle.Fill;
            Controls.Add(labelDetails);
            // Docking works from the last added control back, so the buttons take the top first
            // and the Fill label gets the rest; swapping the two Adds lets the label cover the
            // buttons.
            Controls.Add(buttons);
        }

        private void AddButton(string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += click;
            buttons.Controls.Add(button);
        }

        public BackupFileInfo FileInfo
        {
            get { return fileInfo; }
            // Null clears the details.
            set
            {
                fileInfo = value;
                if (fileInfo == null)
                {
                    labelDetails.Text = "";
                    return;
                }
                labelDetails.Text = fileInfo.path + "\n\n" +
                    UnitsFormatting.GetFileSizeFormatted(fileInfo.size) + "\n" +
                    fileInfo.lastModified + "\n" +
                    (fileInfo.WasEverBackedUp() ? fileInfo.lastBackup.ToString() : "") + "\n" +
                    EventLog.GetResultCodeString(fileInfo.lastResultCode, fileInfo.NumOfFailures);
            }
        }

        /// <summary>
        /// A manual selection is shown even while TrackCurrentFile is off.
        /// </summary>
        public void OnNewFileToShowDetails(BackupFileInfo file, bool manuallySelected)
        {
            if (manuallySelected || TrackCurrentFile)
                FileInfo = file;
        }
    }
}
