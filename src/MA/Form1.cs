/*
 * Runs the main window of a backup client. Log events arrive from ResultLog, which may raise them
 * on worker threads, so each handler first moves itself to the UI thread with Invoke. Each event
 * goes into a grid that lists the newest event first, capped at 500 rows, and the full file path
 * is kept in the tooltip of each row's icon cell. A one-second timer polls BackupQueueManager and
 * BramevioController for status text, progress per file class, counts and time to finish. It
 * stores the result in a UIStatus object, and UpdateUIStatus copies that object onto the labels.
 * The right pane of the splitter shows either a tips web page or a file details control.
 * lastRowSelectedForFileInfo must move in step with every row insertion so the details pane keeps
 * showing the same file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Web;
using MA.Utility;
using MA.UI;
using MA.Model;
using MA.Model.Network;
using ZALNENOR.Sharepoint;
using System.Diagnostics;

namespace MA
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Used as the type of OnTerminateProgram and OnUIRefresh, and to re-invoke
        /// NotifyWaitingForFiles on the UI thread.
        /// </summary>
        public delegate void VoidDelegate();
        /// <summary>
        /// Lets OnAccountProblem re-invoke itself on the UI thread with the same error value.
        /// </summary>
        public delegate void AuthProblemDelegate(UserAuthError authError);
        /// <summary>
        /// Lets AddLog re-invoke itself on the UI thread when a log event is posted from another
        /// thread.
        /// </summary>
        private delegate void SetTextCallback(MA.Model.EventLog log);
        private delegate void SetErrorDelegate( ResultCode resultCode, ErrorLevel errorLevel);
        /// <summary>
        /// Lets OnUploadProgress re-invoke itself on the UI thread with the path, progress and
        /// bandwidth it was given.
        /// </summary>
        private delegate void OnUploadProgressDelegate(string path, float progress, string bandwidth);
        /// <summary>
        /// Lets SetLabelCrossThread re-invoke itself when the label belongs to another thread.
        /// </summary>
        private delegate void SetLabelDelegate(Label label, string text);
        /// <summary>
        /// Lets OnLogMessage and OnPathLogMessage re-invoke themselves on the UI thread.
        /// </summary>
        private delegate void LogMessageDelegate(string logString);
        private delegate void LogPathMessageDelegate(string path, string logString);
        private delegate void SetLogStatusCallBack(string sStatus);
        private delegate void UploadProgressDelegate(float progress, string bandwidth);
        private delegate void HideControlDelegate(Control control);
        /// <summary>
        /// Lets Suspend re-invoke itself on the UI thread.
        /// </summary>
        private delegate void SetSuspend();
        private delegate void SetFnCallBack(String ttl, long lFs);
        private delegate void SetProgCallBack(int ftl, String ttl, String bandwitdh);
        /// <summary>
        /// These positions match the order in which the constructor adds tabs to uiTabs: search,
        /// browse, status, help.
        /// </summary>
        private const int TabIndexSearch      = 0;
        private const int TabIndexLiveDisk    = 1;
        private int TabIndexStatus      = 2;
        private const int TabIndexHelp        = 3;
        /// <summary>
        /// Cell indexes follow the grid's column order: icon (0), file name (1), status (2),
        /// progress bar (3). The tooltip of the icon cell holds the full path of the row's file.
        /// </summary>
        private const int CellIndexProgressBar = 3;
        private const int CellIndexStatus = 2;
        private const int CellIndexInfo = 0;
        /// <summary>
        /// After each insert, AddLog removes the row at this index. With 501 rows, the oldest row
        /// (index 500) is dropped and 500 remain.
        /// </summary>
        private const int MaxLogRows = 500;
        /// <summary>
        /// These are Windows message numbers. WndProc raises OnTerminateProgram when any of the
        /// three arrives.
        /// </summary>
        private const int WM_QUERYENDSESSION = 0x11;
        private const int WM_QUIT = 0x12;
        private const int WM_ENDSESSION = 0x16;
        /// <summary>
        /// Static, so the last applied DPI factor is shared by every Form1 in the process.
        /// ScaleToDPI rescales row height only when the factor differs from this value.
        /// </summary>
        private static float lastScaleFactor = 1.0f;
        /// <summary>
        /// Static, so UpdateViewMode builds its button image caches only once per process, not once
        /// per form instance.
        /// </summary>
        private static bool viewModeInit = false;

        /// <summary>
        /// OnTerminateProgram is raised from WndProc on session end or quit. OnUIRefresh is raised
        /// at the end of each timer tick unless the backup is temporarily paused.
        /// </summary>
        public VoidDelegate OnTerminateProgram;
        public VoidDelegate OnUIRefresh;

        /// <summary>
        /// The index in this list is the tab index, so tabControl1_SelectedIndexChanged can look up
        /// the tab with SelectedIndex.
        /// </summary>
        private List<UITab> uiTabs = new List<UITab>();
        /// <summary>
        /// Created once and put back into the right pane each time SetSplitPaneMode switches to
        /// Tips.
        /// </summary>
        WebBrowser TipsWebBrowser = new WebBrowser();
        Timer showFtpTimer = new Timer();
        /// <summary>
        /// Holds the status text, colour and error detail. UIStatus methods only change these
        /// fields; nothing reaches the screen until UpdateUIStatus runs.
        /// </summary>
        UIStatus uiStatus = new UIStatus();
        Subwindow<FormStatistics> statisticsWindow = new Subwindow<FormStatistics>();
        Subwindow<ResultsList> resultsWindow = new Subwindow<ResultsList>();
        BramevioViewMode viewMode = BramevioViewMode.Status;
        /// <summary>
        /// Colour and greyscale copies of the toolbar button images, filled once by UpdateViewMode.
        /// They use the same index order as toolstripButtons.
        /// </summary>
        List<Bitmap> toolstripBitmaps = new List<Bitmap>();
        List<Bitmap> toolstripBitmapsGrey = new List<Bitmap>();

        private enum BramevioViewMode
        {
            Search,
            LiveDisk,
            Status,
            Help
        };


        public Form1()
        {
            // Must run first, because every later step uses controls that InitializeComponent
            // creates.
            InitializeComponent();

            uiTabs.Add(new UITabSearch());
            uiTabs.Add(new UITabBrowse());
            uiTabs.Add(new UITabStatus());
            uiTabs.Add(new UITabHelp());

            // The slider range 0 to 5 matches the cases in UpdateTrackbarLabel. The stored value
            // 99 means automatic throttling and cannot sit on the slider.
            trackBarBackupSpeed.Maximum = 5;
            trackBarBackupSpeed.Minimum = 0;
            // When throttling is automatic (99), the slider is parked at the middle value 3.
            // Unticking the auto box then saves 3 as the manual speed.
            if (Configuration.Instance.ThrottleManual == 99)
            {
                trackBarBackupSpeed.Value = 3;
            }
            else
            {
                trackBarBackupSpeed.Value = Configuration.Instance.ThrottleManual;
            }
            // When the stored value is 99, this flips Checked to true, which fires
            // checkBoxAutoThrottle_CheckedChanged and writes 99 back. Otherwise Checked stays
            // false and no event fires.
            checkBoxAutoThrottle.Checked = (Configuration.Instance.ThrottleManual == 99);
            // Sets the speed label and enables or disables the slider for the stored throttle
            // value.
            UpdateTrackbarLabel();

            // These ResultLog events may be raised on worker threads, so each subscribed handler
            // checks InvokeRequired before touching controls.
            ResultLog.Instance.OnLogPosted += AddLog;
            ResultLog.Instance.OnLogUpdateStatus += ModifyLogStatus;
            ResultLog.Instance.OnMessagePosted += OnLogMessage;
            ResultLog.Instance.OnPathMessagePosted += OnPathLogMessage;
            ResultLog.Instance.OnBackupComplete += OnBackupComplete;

            // A plain click on any cell selects that row and opens the file details pane for it.
            dataGridViewLog.CellClick += new DataGridViewCellEventHandler(dataGridViewLog_CellClick);

            // The first call fills the toolbar image caches from the buttons' current images.
            UpdateViewMode();

            resultsWindow.ParentForm = this;
            statisticsWindow.ParentForm = this;

            BramevioApplication.Instance.OnProgramClosing += OnProgramClosing;
            BramevioApplication.Instance.OnBackupReinitialized += OnBackupReinitialized;
            BramevioApplication.Instance.OnAccountProblem += OnAccountProblem;
            BramevioApplication.Instance.OnActiveStatusChanged += UpdateActive;
            ResultLog.Instance.OnBackupSuspended += Suspend;

            // Documents and media get tooltips that list their extensions grouped by description.
            // The remaining class gets a fixed text.
            String tooltip = GetExtensionsTooltip(FileClass.Documents);
            toolTip1.SetToolTip(pictureDocuments, tooltip);
            toolTip1.SetToolTip(labelDocuments, tooltip);

            tooltip = GetExtensionsTooltip(FileClass.Media);
            toolTip1.SetToolTip(picturePhotos, tooltip);
            toolTip1.SetToolTip(labelPhotoVideo, tooltip);

            tooltip = ResourceText.ExtensionsNotIncludedAbove;
            toolTip1.SetToolTip(pictureSystem, tooltip);
            toolTip1.SetToolTip(labelSystem, tooltip);

            formFileInfo1.Font = new Font(formFileInfo1.Font.FontFamily, 8.0f);
            // The details control asks this form to open a file, jump to the newest row, step
            // between rows or close the pane.
            formFileInfo1.OnOpenRequested += OnFileInfoOpenRequested;
            formFileInfo1.OnCurrentSelected += OnFileInfoCurrentSelected;
            formFileInfo1.OnPreviousSelected += OnFileInfoPreviousSelected;
            formFileInfo1.OnNextSelected += OnFileInfoNextSelected;
            formFileInfo1.OnCloseRequested += DoCloseFileInfo;

            // Starting in Tips mode loads the tips page and sets lastTipsRefresh, which the timer
            // uses for its five-minute reload.
            SetSplitPaneMode(SplitPaneMode.Tips);

            ShowPane();

            // If the tips pane is turned off in settings, the splitter is pushed past the form
            // width and the pane is marked closed.
            if (!Configuration.Instance.ShowingTipsPane)
            {
                DoCloseFileInfo();
            }
        }

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Hiding the renew button also hides the expired-account panel. Showing it picks the trial
        /// text or the renew text from the account type.
        /// </summary>
        private void ShowRenewButton(bool visible)
        {
            buttonRenewAccount.Visible = visible;
            if (visible)
            {
                buttonRenewAccount.Text = Configuration.Instance.IsTrialUser ? ResourceText.TrialVersion : ResourceText.RenewAccount;
            }
            else
            {
                panelAccountExpired.Visible = false;
            }
        }

        /// <summary>
        /// Any error value other than UserAuthErrorNoError shows the renew button and the expired
        /// panel with a description of the problem. No error hides only the panel.
        /// </summary>
        private void OnAccountProblem(UserAuthError authError)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AuthProblemDelegate(OnAccountProblem), new object[] { authError });
            }
            else
            {
                if (authError != UserAuthError.UserAuthErrorNoError)
                {
                    ShowRenewButton(true);
                    labelSubscriptionExpired.Text = MA.Model.EventLog.GetUserAccountProblemDescription(authError);
                    panelAccountExpired.Visible = true;
                }
                else
                {
                    panelAccountExpired.Visible = false;
                }
            }
        }

        /// <summary>
        /// Swaps the suspend/activate button's icon and tooltip to match the controller's active
        /// state.
        /// </summary>
        private void UpdateActive()
        {
            if (BramevioController.Instance.IsActive())
            {
                buttonSuspendActivate.Image = Properties.Resources.play_pause24x24;
                toolTip1.SetToolTip(buttonSuspendActivate, ResourceText.Suspend);
            }
            else
            {
                buttonSuspendActivate.Image = Properties.Resources.play24x24;
                toolTip1.SetToolTip(buttonSuspendActivate, ResourceText.Activate);
            }
        }

        enum SplitPaneMode { Tips, FileInfo };
        /// <summary>
        /// Read by splitContainer1_SplitterMoved, so dragging the splitter marks file details as
        /// showing only while the details control is in the pane.
        /// </summary>
        SplitPaneMode splitPaneCurrentMode;

        /// <summary>
        /// Set on each tips load. The timer reloads tips once more than five minutes have passed
        /// since this time.
        /// </summary>
        private DateTime lastTipsRefresh;

        void RefreshTips()
        {
            // The query carries the URL-encoded user name, istrial as 1 or 0, and the build
            // number, then the configured language parameter appended as it stands.
            String tipsURL = BuildConfiguration.MemoTipsURL +
                "?un=" + HttpUtility.UrlEncode(Configuration.Instance.UserName) +
                "&istrial=" + (Configuration.Instance.IsTrialUser ? "1" : "0") +
                "&ver=" + BuildConfiguration.BuildNumber +
                "&" + Configuration.Instance.LangParameter;
            TipsWebBrowser.Navigate(tipsURL);
            lastTipsRefresh = DateTime.Now;
        }

        /// <summary>
        /// Panel2 holds only one control at a time, so it is cleared before adding. Switching to
        /// Tips reloads the tips page every time.
        /// </summary>
        void SetSplitPaneMode(SplitPaneMode mode)
        {
            splitPaneCurrentMode = mode;
            splitContainer1.Panel2.Controls.Clear();
            switch (mode)
            {
                case SplitPaneMode.Tips:
                    {
                        splitContainer1.Panel2.Controls.Add(TipsWebBrowser);
                        TipsWebBrowser.ScrollBarsEnabled = false;
                        TipsWebBrowser.Dock = DockStyle.Fill;
                        RefreshTips();
                    }
                    break;

                case SplitPaneMode.FileInfo:
                    {
                        splitContainer1.Panel2.Controls.Add(formFileInfo1);
                        formFileInfo1.Dock = DockStyle.Fill;
                    }
                    break;
            }
        }

        ~Form1()
        {
        }

        /// <summary>
        /// Steps from the row the details pane last showed. Next means a higher index, which is an
        /// older entry, because new rows go in at index 0. A step off either end does nothing:
        /// moving back from row 0 gives -1, which fails the range check.
        /// </summary>
        void FileInfoMoveUpDown(bool add)
        {
            int newRow = lastRowSelectedForFileInfo;
            if (add)
            {
                newRow += 1;
            }
            else
            {
                newRow -= 1;
            }
            if ((newRow >= 0) && (newRow < dataGridViewLog.Rows.Count))
            {
                ShowRowFileInfo(newRow, false);
            }
        }

        void OnFileInfoNextSelected()
        {
            FileInfoMoveUpDown(true);
        }

        void OnFileInfoPreviousSelected()
        {
            FileInfoMoveUpDown(false);
        }

        void OnFileInfoOpenRequested(string path)
        {
            BramevioController.Instance.LaunchURL(path);
        }

        /// <summary>
        /// Row 0 is always the newest entry, so this jumps the details pane to the file currently
        /// being processed.
        /// </summary>
        void OnFileInfoCurrentSelected()
        {
            ShowRowFileInfo(0, false);
            ScrollToRow(0);
        }


        /// <summary>
        /// Merges runs of consecutive extensions with the same description into one line. For
        /// example, extensions doc, docx, pdf with descriptions Word, Word, PDF give "Word (doc,
        /// docx)" on one line and "PDF (pdf)" on the next. A description that comes back after a
        /// different one starts a new line. The descriptions array must be at least as long as the
        /// extensions array.
        /// </summary>
        private string GetExtensionsTooltip(FileClass theClass)
        {
            String tooltipString = "";
            
            String[] extensions = BackupFileClasses.GetClassExtensions(theClass);
            String[] extensionsDescription = BackupFileClasses.GetClassExtensionsDescriptions(theClass);
            String lastDescription = "";
            String lastExtPrinted = "";
            for (int i = 0; i < extensions.Length; i++)
            {
                if (extensionsDescription[i].Equals(lastDescription))
                {
                    lastExtPrinted += ", " + extensions[i];
                }
                else
                {
                    if (lastExtPrinted.Length > 0)
                    {
                        tooltipString += lastExtPrinted + ")\n";
                        lastExtPrinted = "";
                    }
                    lastExtPrinted = extensionsDescription[i] + " (" + extensions[i];
                }
                lastDescription = extensionsDescription[i];
            }
            if (lastExtPrinted.Length > 0)
            {
                tooltipString += lastExtPrinted + ")";
            }
            return tooltipString;
        }

        private void OnBackupReinitialized()
        {
        }

        /// <summary>
        /// Size and location are saved only while the window is Normal, so closing while maximised
        /// keeps the last normal bounds. The maximised flag is saved separately.
        /// </summary>
        private void OnProgramClosing()
        {
            if (WindowState == FormWindowState.Normal)
            {
                // Only save size if window not maximized.
                Configuration.Instance.MainFormSize = this.Size;
                Configuration.Instance.MainFormLocation = this.Location;
            }
            Configuration.Instance.MainWindowMaximized = (WindowState == FormWindowState.Maximized);
            CloseFtpConnection();
        }

        private bool showingFileInfo;

        /// <summary>
        /// The setter syncs the check box and its icon: grey while the pane is showing, colour
        /// while it is hidden.
        /// </summary>
        bool ShowingFileInfo
        {
            get { return showingFileInfo; }

            set
            {
                // On the first set, keeps the original icon and builds its greyscale copy once.
                if (grayInfoButton == null)
                {
                    colorInfoButton = checkBoxFileInfo.Image;
                    grayInfoButton = MA.UI.GraphicsUtility.ConvertToGrayscaleColorMatrix((Bitmap) checkBoxFileInfo.Image);
                }
                // Raised around the Checked change so checkBoxFileInfo_CheckedChanged returns at
                // once instead of toggling the pane again.
                manuallyCheckingFileInfo = true;
                checkBoxFileInfo.Checked = value;
                manuallyCheckingFileInfo = false;
                showingFileInfo = value;
                checkBoxFileInfo.Image = showingFileInfo ? grayInfoButton : colorInfoButton;
            }
        }

        private bool manuallyCheckingFileInfo;

        /// <summary>
        /// Row index of the file shown in the details pane. AddLogRow increments it when it is
        /// above 0, so it keeps pointing at the same file as new rows push older ones down.
        /// </summary>
        private int lastRowSelectedForFileInfo;

        private Image grayInfoButton = null;
        private Image colorInfoButton = null;

        /// <summary>
        /// Does nothing unless the pane is showing. The file is looked up in the backup queue and
        /// passed to the control even when not found (null). The return value tells whether it was
        /// found.
        /// </summary>
        bool UpdateFileInfo(String path, bool manuallySelected)
        {
            if (ShowingFileInfo)
            {
                BackupFileInfo file = BackupQueueManager.Instance.FindFile(path);
                formFileInfo1.OnNewFileToShowDetails(file, manuallySelected);
                return (file != null);
            }
            return false;
        }

        void SetFileInfoTrackCurrentFile(bool currentFile)
        {
            formFileInfo1.TrackCurrentFile = currentFile;
        }

        /// <summary>
        /// Switches the pane to file details first, so UpdateFileInfo sees ShowingFileInfo as true
        /// and fills the control.
        /// </summary>
        public bool ShowFileInfo(String path, bool trackCurrent)
        {
            DoShowFileInfo(trackCurrent);
            return UpdateFileInfo(path, true);
        }

        /// <summary>
        /// Linear scan of up to MaxLogRows rows. It compares lower-cased paths, so the match
        /// ignores case. Returns -1 when no row's path tooltip matches.
        /// </summary>
        private int GetRowFromPath(string path)
        {
            foreach (DataGridViewRow row in dataGridViewLog.Rows)
            {
                if (GetFilePathFromLog(row.Index).ToLower() == path.ToLower())
                {
                    return row.Index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the path kept in the icon cell's tooltip. An index past the last row gives an
        /// empty string; callers pass non-negative indices.
        /// </summary>
        string GetFilePathFromLog(int rowIndex)
        {
            if (rowIndex >= dataGridViewLog.Rows.Count)
                return "";
            return dataGridViewLog.Rows[rowIndex].Cells[CellIndexInfo].ToolTipText;
        }

        void ScrollToRow(int rowIndex)
        {
            if (rowIndex < dataGridViewLog.Rows.Count)
            {
                dataGridViewLog.CurrentCell = dataGridViewLog.Rows[rowIndex].Cells[CellIndexInfo];
            }
        }

        /// <summary>
        /// A negative index, such as a header click with row -1, only clears the selection.
        /// Otherwise the row is selected, scrolled to and remembered. The details pane opens only
        /// if it is already showing or openIfClosed is set. Choosing row 0 also sets the pane to
        /// follow the current file as new rows arrive.
        /// </summary>
        void ShowRowFileInfo(int rowIndex, bool openIfClosed)
        {
            dataGridViewLog.ClearSelection();
            if (rowIndex < 0)
            {
                return;
            }
            if (rowIndex < dataGridViewLog.Rows.Count)
            {
                dataGridViewLog.Rows[rowIndex].Selected = true;
                ScrollToRow(rowIndex);
                lastRowSelectedForFileInfo = rowIndex;
            }
            if (!openIfClosed && !ShowingFileInfo)
            {
                return;
            }
            ShowFileInfo(GetFilePathFromLog(rowIndex), rowIndex == 0);
            SetFileInfoTrackCurrentFile(rowIndex == 0);
            Focus();
        }

        private void dataGridViewLog_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            ShowRowFileInfo(e.RowIndex, true);
        }

        void HideControl(Control control)
        {
            control.Visible = false;
        }


        #region CLOSE-FTPCONNECTION
        private void CloseFtpConnection()
        {
        }
        #endregion

        /// <summary>
        /// The error link stays hidden until UpdateUIStatus shows an error.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            linkLabel1.Visible = false;
            linkLabel1.Click += new EventHandler(linkLabel1_Click);

            // Each tab gets its parent before Initialize, because initializing the search tab
            // calls back into this form. A UriFormatException is reported and skips initializing
            // the remaining tabs.
            try
            {
                foreach (UITab tab in uiTabs)
                {
                    tab.parent = this;
                    tab.Initialize();
                }

            }
            catch (System.UriFormatException uriException)
            {
                ErrorHandling.Instance.ReportError(uriException);
            }
        }

        public void ShowURLInSearchTab(String url, String urlData)
        {
        }

        UI.BrowserWindow browserWindow = null;

        /// <summary>
        /// One popup window is created on first use and reused. FormClosing shuts it down and
        /// clears the field so the next call creates a new one.
        /// </summary>
        public void ShowURLInPopup(String url, String urlData)
        {
            if (browserWindow == null)
            {
                browserWindow = new UI.BrowserWindow();
            }
            browserWindow.Show();
            browserWindow.Navigate(url, urlData);
        }

        /// <summary>
        /// Saved bounds are applied only once per form, on the first VisibleChanged after a size
        /// with positive width has been saved.
        /// </summary>
        private bool restoredPosition = false;

        private void RestorePosition()
        {
            if ((Configuration.Instance.MainFormSize.Width > 0) && (!restoredPosition))
            {
                restoredPosition = true;
                Location = Configuration.Instance.MainFormLocation;
                Size = Configuration.Instance.MainFormSize;
                if (Configuration.Instance.MainWindowMaximized)
                {
                    WindowState = FormWindowState.Maximized;
                }
            }
            // An empty size falls back to 800 by 400.
            if (Size.IsEmpty)
            {
                Size = new System.Drawing.Size(800, 400);
            }

            // Only the top-left corner is tested. If it lies in no screen's working area, for
            // example because a monitor is gone, the window moves to 20,20 at 800 by 400.
            bool locationVisible = false;
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.Contains(Location))
                {
                    locationVisible = true;
                }
            }
            if (!locationVisible)
            {
                Location = new Point(20, 20);
                Size = new System.Drawing.Size(800, 400);
            }
        }

        /// <summary>
        /// Each of the three end-session or quit messages raises OnTerminateProgram, so one
        /// shutdown can raise it more than once. Every message still goes on to base.WndProc
        /// afterwards.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_QUERYENDSESSION:
                    if (OnTerminateProgram != null)
                        OnTerminateProgram();
                    break;
                case WM_ENDSESSION:
                    if (OnTerminateProgram != null)
                        OnTerminateProgram();
                    break;
                case WM_QUIT:
                    if (OnTerminateProgram != null)
                        OnTerminateProgram();
                    break;
                default:
                    break;
            }
            base.WndProc(ref m);
        }

        #region CONTROLS-EVENTS
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // uiTabs is indexed by the tab control's SelectedIndex, so the two orders must match.
            TabControl currentTab = (TabControl)sender;
            uiTabs[currentTab.SelectedIndex].OnSelected();
        }
        #endregion

        #region   SEARCH

        public void InitSearchTab()
        {
            ShowURLInSearchTab(BuildConfiguration.SearchServer, Configuration.Instance.GetUrlDataAuth());
        }

        void linkLabel1_Click(object sender, EventArgs e)
        {
            MsgOK msg = new MsgOK();
            msg.setMsg("Please check your intenet connection!");
            msg.Show();
        }

        public void FocusOnStatusTab()
        {
            SetViewMode(BramevioViewMode.Status);
        }

        public void FocusDefaultTab()
        {
            FocusOnStatusTab();
		}

        public void FocusOnSearchTab()
        {
            SetViewMode(BramevioViewMode.Search);
        }

        /// <summary>
        /// Assumes the grid has at least one row; AddLog calls it only right after inserting one.
        /// </summary>
        private void Select1stLogRow()
        {
            dataGridViewLog.Rows[0].Selected = true;
        }

        /// <summary>
        /// Puts a row for the event at the top of the grid. The selection is handled so that a
        /// selected newest row stays on the newest row, and the list is trimmed to MaxLogRows.
        /// </summary>
        private void AddLog(MA.Model.EventLog logEvent)
        {

            if (dataGridViewLog.InvokeRequired)
            {
                this.Invoke(new SetTextCallback(AddLog), new object[] { logEvent });
                return;
            }
            try
            {
            

                #region ADD ROW
                if (dataGridViewLog != null)
                {
                    Bitmap fileIcon = GetFileIcon(logEvent.filename);
                    // The row values are icon, name without path, status text and progress 0, in
                    // column order.
                    object[] theRow1 = { fileIcon, logEvent.filenameNoPath, logEvent.statusDescriptionString, 0 };
                    bool anyRowSelected = dataGridViewLog.SelectedRows.Count > 0;
                    // Worked out before inserting. If the top row was selected and there were at
                    // least two rows, the selection is moved onto the new top row afterwards, so
                    // it keeps tracking the newest file. A selected older row just moves down with
                    // its contents.
                    bool had1RowSelected = (dataGridViewLog.Rows.Count > 1)
                        && anyRowSelected
                        && (dataGridViewLog.SelectedRows[0].Index == 0);
                    AddLogRow(theRow1);
                    if (had1RowSelected)
                    {
                        dataGridViewLog.ClearSelection();
                        Select1stLogRow();
                    }
                    else if (!anyRowSelected || dataGridViewLog.Rows.Count <= 2)
                    {
                        dataGridViewLog.ClearSelection();
                    }

                    // The full path goes into the icon cell's tooltip. GetFilePathFromLog and
                    // GetRowFromPath read it back from here.
                    dataGridViewLog.Rows[0].Cells[CellIndexInfo].ToolTipText = logEvent.filename;
                    // Removes the row at index 500. Its icon is disposed unless it is one of
                    // ShellFileIcon's shared static bitmaps, which other rows may still show.
                    if (dataGridViewLog.Rows.Count > MaxLogRows)
                    {
                        DataGridViewRow r = dataGridViewLog.Rows[MaxLogRows];
                        dataGridViewLog.Rows.RemoveAt(MaxLogRows);                        
                        DataGridViewImageCell cell = (DataGridViewImageCell)r.Cells[CellIndexInfo];
                        if (cell.Value != null)
                        {
                            Image img = (Image)cell.Value;
                            if (img != null && !ShellFileIcon.IsStaticBitmap(img))
                            {
                                img.Dispose();
                            }
                        }
                        r.Dispose();
                    }
                }
                #endregion

                // With a file name this reads "WorkingOn name (formatted size)"; an empty name
                // clears the label.
                lblFileName.Text = GetWorkingOnText(logEvent.filenameNoPath, logEvent.size);

                UpdateFileInfo(logEvent.filename, false);

            }
            catch (UnauthorizedAccessException)
            { 
            }
        }

        private Bitmap GetFileIcon(String filename)
        {
            return ShellFileIcon.GetFileBitmap(filename, false);
        }

        /// <summary>
        /// Re-invokes itself on the UI thread using ResultLog's own LogUpdateStatus delegate type.
        /// </summary>
        public void ModifyLogStatus(String path, ResultCode resultCode, ErrorLevel errorLevel)
        {
            if (dataGridViewLog.InvokeRequired)
            {
                this.Invoke(new ResultLog.LogUpdateStatus(ModifyLogStatus), new object[] { path, resultCode, errorLevel });
                return;
            }
            DoModifyLogStatus(path, resultCode, errorLevel);
        }

        /// <summary>
        /// Rows 1 to 10 stay where they are. A row further down is moved to the top so active files
        /// stay near it. For example, row 12 is removed, reinserted at 0 and 0 is returned, while
        /// row 7 returns 7.
        /// </summary>
        private int BumpRowToTop(String path)
        {
            int row = GetRowFromPath(path);
            if (row == -1)
            {
                return -1;
            }
            if (row == 0)
            {
                return row;
            }
            if (row > 10)
            {
                DataGridViewRow r = dataGridViewLog.Rows[row];
                dataGridViewLog.Rows.RemoveAt(row);
                dataGridViewLog.Rows.Insert(0, r);
                return 0;
            }
            return row;
        }

        /// <summary>
        /// The overall status is updated even when the path has no row in the grid. In that case
        /// the method stops before touching any cell.
        /// </summary>
        private void DoModifyLogStatus(String path, ResultCode resultCode, ErrorLevel errorLevel)
        {
            SetResult(resultCode, errorLevel);
            uiStatus.StatusInProgress();
            int row = BumpRowToTop(path);
            if (-1 == row)
            {
                return;
            }
            dataGridViewLog.Rows[row].Cells[CellIndexStatus].Value = MA.Model.EventLog.GetResultCodeString(resultCode, errorLevel);
            UpdateFileInfo(path, false);
        }

        private void ShowSingleTransferProgress(float progress, int rowPos)
        {
            dataGridViewLog.Rows[rowPos].Cells[CellIndexProgressBar].Value = progress;
        }

        /// <summary>
        /// The file's row may be bumped to the top before its progress cell is set. A path not in
        /// the grid is ignored.
        /// </summary>
        public void OnUploadProgress(String path, float progress, String bandwidth)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new OnUploadProgressDelegate(OnUploadProgress), new object[] { path, progress, bandwidth });
                return;
            }

            #region LOG
            int row = BumpRowToTop(path);
            if (-1 != row)
            {
                ShowSingleTransferProgress(progress, row);
            }

            #endregion
        }

        /// <summary>
        /// These message rows get no path tooltip, so GetRowFromPath never matches them and the
        /// right-click menu skips them.
        /// </summary>
        private void OnPathLogMessage(String path, String message)
        {
            if (dataGridViewLog.InvokeRequired)
            {
                this.Invoke(new LogPathMessageDelegate(OnPathLogMessage), new object[] { path, message });
                return;
            }
            AddLogRow(new object[] { MA.Properties.Resources.Info16x16, path, message, ErrorColorCodes.Null });
        }

        /// <summary>
        /// The row is inserted with no icon, then its icon cell is set to the empty image.
        /// </summary>
        public void OnLogMessage(String logString)
        {
            if (dataGridViewLog.InvokeRequired)
            {
                this.Invoke(new LogMessageDelegate(OnLogMessage), new object[] { logString });
                return;
            }
            AddLogRow(new object[] { null, logString, "", ErrorColorCodes.Null });
            SetLogRowImage(0, MA.Properties.Resources.ImageEmpty);
        }

        /// <summary>
        /// Every new row goes in at index 0, so a tracked row above 0 moves down by one, e.g. 3
        /// becomes 4. A tracked row 0 stays 0, so the details pane follows the newest file.
        /// </summary>
        private void AddLogRow( object[] theRow)
        {
            dataGridViewLog.Rows.Insert(0, theRow);
 
            if (lastRowSelectedForFileInfo > 0)
            {
                lastRowSelectedForFileInfo++;
            }
        }


        /// <summary>
        /// Sets the icon cell of the top row.
        /// </summary>
        private void SetLogRowImage( int row, Image image)
        {
            DataGridViewImageCell cell = (DataGridViewImageCell)dataGridViewLog.Rows[0].Cells[CellIndexInfo];
            cell.Value = image;
        }


        /// <summary>
        /// On success the status returns to in progress, and the renew button is shown only for
        /// trial users. Any other level sets the error text and pushes it to the labels at once,
        /// instead of waiting for the timer.
        /// </summary>
        private void SetResult(ResultCode resultCode, ErrorLevel errorLevel)
        {
            if (linkLabel1 == null)
                return;

            if (errorLevel == ErrorLevel.Success)
            {
                uiStatus.StatusInProgress();
                if (!Configuration.Instance.IsTrialUser)
                {
                    ShowRenewButton(false);
                }
                else
                {
                    ShowRenewButton(true);
                }
            }
            else
            {
                uiStatus.SetError(MA.Model.EventLog.GetResultCodeString(resultCode, errorLevel));
                UpdateUIStatus();
            }
        }

        /// <summary>
        /// Marshals through label1's thread, then shows the suspended status at once.
        /// </summary>
        private void Suspend()
        {
            if (label1.InvokeRequired)
            {
                this.Invoke(new SetSuspend(Suspend));
                return;
            }

            if (label1.Text != null)
            {            
                uiStatus.StatusSuspended();
                UpdateUIStatus();
            }
        }

        #endregion

        private void button1_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void button7_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.ShowDialog();
        }

        /// <summary>
        /// Returns the directory part with forward slashes and a trailing slash. For example,
        /// "C:\a\b.txt" gives "C:/a/". A path with no separator gives an empty string.
        /// </summary>
        String CutFileName(String path)
        {
            String samplePath = path;
            String newPath = "";
            samplePath = samplePath.Replace('/', '#');
            samplePath = samplePath.Replace('\\', '#');
            String[] splittedPath = samplePath.Split('#');
            for (int i = 0; i < splittedPath.Length - 1; i++)
            {
                newPath += splittedPath[i] + "/";
            }
            return newPath;
        }

        #region LOG-100%_WAITING
        private void SetLabelCrossThread(Label label, string text)
        {
            if (label.InvokeRequired)
            {
                this.Invoke(new SetLabelDelegate(SetLabelCrossThread), new object[] { label, text });
                return;
            }
            label.Text = text;
        }

        /// <summary>
        /// First marks the backup complete and shows the waiting text, then adds a completion
        /// message row. Each call marshals to the UI thread itself.
        /// </summary>
        private void OnBackupComplete()
        {
            NotifyWaitingForFiles();
            OnLogMessage(ResourceText.BackupComplete);
        }

        private void NotifyWaitingForFiles()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new VoidDelegate(NotifyWaitingForFiles));
                return;
            }

            SetLabelCrossThread(lblFileName, ResourceText.WaitingForNewFiles);
            uiStatus.StatusComplete();
            UpdateUIStatus();
        }

        #endregion

        #region FNC
        /// <summary>
        /// An empty name returns an empty string, so the label clears instead of showing a size for
        /// no file.
        /// </summary>
        private static String GetWorkingOnText(String fileName, long fileSize)
        {
            if (fileName.Length == 0)
            {
                return "";
            }
            return ResourceText.WorkingOn + " " + fileName + " (" + UnitsFormatting.GetFileSizeFormatted(fileSize) + ")";                                
        }
        #endregion

        /// <summary>
        /// Overwrites the dump file in the user data folder, then opens it in Notepad. The path is
        /// quoted so spaces do not split it.
        /// </summary>
        private void DumpQueue()
        {
            String dumpPath = Configuration.UserDataFolder + Paths.DirectorySeparator + "BackupQueueDump.txt";
            File.WriteAllText(dumpPath, BackupQueueManager.Instance.GetQueueDump());
            Process.Start("notepad.exe", "\"" + dumpPath + "\"");
        }

        private void buttonOptions_Click(object sender, EventArgs e)
        {  
            // Opens the options menu just below the button's bottom-left corner.
            contextMenuStripOptions.Show(buttonOptions, new Point(0, buttonOptions.Height));
        }

        /// <summary>
        /// The button stays disabled while ShowConfiguration runs. The finally block re-enables it
        /// even if that call throws.
        /// </summary>
        private void button1_Click_2(object sender, EventArgs e)
        {
            button1.Enabled = false;
            try
            {
                BramevioController.Instance.ShowConfiguration();
            }
            finally
            {
                button1.Enabled = true;
            }
        }

        /// <summary>
        /// The only place UIStatus reaches the screen. The error link is shown or hidden with
        /// errorVisible.
        /// </summary>
        private void UpdateUIStatus()
        {
            label1.Text = uiStatus.statusText;
            label1.ForeColor = uiStatus.statusColor;
            linkLabel1.Visible = uiStatus.errorVisible;
            linkLabel1.Text = uiStatus.errorDetail;
        }

        /// <summary>
        /// The done count is capped at the total, so (12, 10) gives "10/10" and (3, 10) gives
        /// "3/10".
        /// </summary>
        private String FormatFraction(long lower, long total)
        {
            lower = Math.Min(lower, total);
            return lower.ToString() + "/" + total;
        }

        /// <summary>
        /// Updates the time-to-finish estimate on every tick, even while hidden. All screen
        /// refreshes happen only while the window is visible.
        /// </summary>
        private void timerRefreshBackupStatus_Tick(object sender, EventArgs e)
        {
            BackupQueueManager.Instance.UpdateTimeToFinish();

            if (!Visible)
                return;

            // Reloads the tips page once more than five minutes have passed since the last load.
            if ((new TimeSpan(DateTime.Now.Ticks - lastTipsRefresh.Ticks)).TotalMinutes > 5.0)
            {
                RefreshTips();
            }

            // Checked in priority order: running but inactive shows suspended, completed shows
            // complete, and an active controller still showing the suspended text goes back to in
            // progress. In any other case the status stays as events last set it.
            if ((BramevioController.Instance.BackupLog.CurrentStatus == BackupCycle.BackupRunningStatus.Running) 
                && (!BramevioController.Instance.IsActive()))
            {
                uiStatus.StatusSuspended();
            }
            else if (BramevioController.Instance.BackupLog.CurrentStatus == BackupCycle.BackupRunningStatus.Completed)
            {
                uiStatus.StatusComplete();
            }
            else if (BramevioController.Instance.IsActive() && uiStatus.statusText == ResourceText.Suspended)
            {
                // Active again (Run, Restart backup) before any file has a result.
                uiStatus.StatusInProgress();
            }
            UpdateUIStatus();

            // One bar per file class: documents, media, and everything else.
            progressBarDocs.Value = BackupQueueManager.Instance.GetBackupProgress(FileClass.Documents);
            progressBarPhotos.Value = BackupQueueManager.Instance.GetBackupProgress(FileClass.Media);
            progressBarSystem.Value = BackupQueueManager.Instance.GetBackupProgress(FileClass.Other);

            labelDocumentsCount.Text = FormatFraction( BackupQueueManager.Instance.GetFileClassCountBackedup(FileClass.Documents), BackupQueueManager.Instance.GetFileClassCount(FileClass.Documents) );
            labelPhotoCount.Text = FormatFraction( BackupQueueManager.Instance.GetFileClassCountBackedup(FileClass.Media), BackupQueueManager.Instance.GetFileClassCount(FileClass.Media) );
            labelSystemCount.Text = FormatFraction( BackupQueueManager.Instance.GetFileClassCountBackedup(FileClass.Other), BackupQueueManager.Instance.GetFileClassCount(FileClass.Other) );

            String crawlingIndicator = "";
            if (BackupQueueManager.Instance.IsCrawling)
            {
                crawlingIndicator = ResourceText.Crawling + "... ";
            }
            crawlingStateLabel.Text = crawlingIndicator + BackupQueueManager.Instance.GetBackupProgressStatMessage(false) ;

            // While the backup is temporarily paused, the time to finish, the statistics window
            // and OnUIRefresh are left as they were.
            if (BackupQueueManager.Instance.BackupTemporarilyPaused)
            {
                return;
            }

            labelTimeToComplete.Text = BackupQueueManager.Instance.GetTimeToFinish();

            if (statisticsWindow.SubForm != null)
            {
                statisticsWindow.SubForm.UpdateStats(true);
            }
            if (OnUIRefresh != null)
            {
                OnUIRefresh();
            }
        }

        /// <summary>
        /// Scales the row height only when the DPI factor has changed. For example, a factor of
        /// 1.25 over the stored 1.0 turns 17 into 21, because the cast truncates 21.25.
        /// </summary>
        private void ScaleToDPI()
        {
            float scaleFactor = UI.GraphicsUtility.GetScaleFactorVsDefault();
            if (scaleFactor != lastScaleFactor)
            {
                this.dataGridViewLog.RowTemplate.Height = (int)(this.dataGridViewLog.RowTemplate.Height * scaleFactor);
                lastScaleFactor = scaleFactor;
            }
        }

        /// <summary>
        /// Runs when the window is shown and when it is hidden. The timer is started on show but
        /// not stopped on hide; instead its tick skips screen updates while hidden.
        /// </summary>
        private void Form1_VisibleChanged(object sender, EventArgs e)
        {
            RestorePosition();
            ShowRenewButton(Configuration.Instance.IsTrialUser);

            if (this.Visible)
            {
                timerRefreshBackupStatus.Enabled = true;
            }
            if (this.Visible)
            {
                BramevioController.Instance.CheckNewVersion(false, false, CheckNewVersionOrigin.BramevioWindowOpened);
                ScaleToDPI();
            }
        }

        /// <summary>
        /// Posts the user name and password as form fields, parses the reply and opens url with
        /// ?a=token&amp;urlData. With no AuthToken in the reply, a network-down error is reported
        /// and nothing opens. A WebException is reported; the client is disposed either way.
        /// </summary>
        private void NavigateViaToken(String url, String urlData)
        {
            WebClient client = new WebClient();
            try
            {
                System.Byte[] datares = client.UploadValues(BuildConfiguration.BaseWebURL + "/l/l1.php", new System.Collections.Specialized.NameValueCollection { { "u", Configuration.Instance.UserName }, { "p", Configuration.Instance.PassWord } });
                UTF8Encoding enc = new UTF8Encoding();
                String responseFromServer = enc.GetString(datares);
                Dictionary<WebserviceRequestPoster.ServerResponseParameter, String> parsedResponse = WebserviceRequestPoster.ParseResponse(responseFromServer);
                if (!parsedResponse.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.AuthToken))
                {
                    ErrorHandling.Instance.ReportError(ResourceText.FailedLoginNetworkDown);
                    return;
                }
                BramevioController.Instance.LaunchURL(url + "?a=" + parsedResponse[WebserviceRequestPoster.ServerResponseParameter.AuthToken] + "&" + urlData, false);
            }
            catch (WebException exception)
            {
                ErrorHandling.Instance.ReportError(exception);
            } 
            finally
            {
                client.Dispose();
            }
        }

        private void toolStripMenuItemDumpQueue_Click(object sender, EventArgs e)
        {
            DumpQueue();
        }

        private void toolStripMenuItemShowLog_Click(object sender, EventArgs e)
        {
            BramevioController.Instance.ShowResultLog();
        }

        private void contextMenuStripOptions_Opening(object sender, CancelEventArgs e)
        {
            // Relies on the suspend/restart item being at index 0 of the options menu.
            contextMenuStripOptions.Items[0].Text = BramevioController.Instance.IsActive() ?  ResourceText.MenuSuspend : ResourceText.MenuActivate;
        }

        private void toolStripMenuItemSuspendRestart_Click(object sender, EventArgs e)
        {
            BramevioController.Instance.ToggleActive();
        }

        private void showFailuresReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Hands the statistics subwindow to the results form before showing it.
            resultsWindow.SubForm.statisticsWindow = statisticsWindow;
            resultsWindow.Show();
        }

        private void SetupStatisticsWindow()
        {
            // Loads the saved statistics and a new BackupStatusStatistics into the statistics form
            // before it is shown.
            statisticsWindow.SubForm.SetSource(Configuration.Instance.BackupStatistics, new BackupStatusStatistics(), true);
        }

        private void toolStripMenuItemStatistics_Click(object sender, EventArgs e)
        {
            SetupStatisticsWindow();
            statisticsWindow.Show();
        }

        private void refreshBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BramevioController.Instance.AskRefreshBackup(false);
        }

        private void resetBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BramevioController.Instance.RestartBackup();
        }

        private void SetViewMode(BramevioViewMode viewMode)
        {
            this.viewMode = viewMode;
            UpdateViewMode();
        }

        private List<ToolStripButton> toolstripButtons = new List<ToolStripButton>();

        /// <summary>
        /// On the first call, copies each button image in colour and grey. Every call unchecks all
        /// three buttons and restores their colour images, so the check that CheckOnClick adds is
        /// cleared once each click handler calls this.
        /// </summary>
        private void UpdateViewMode()
        {
            if (!viewModeInit)
            {
                viewModeInit = true;
                toolstripButtons = new List<ToolStripButton>();
                toolstripButtons.Add(toolStripButtonSearch);
                toolstripButtons.Add(toolStripButtonLiveDisk);
                toolstripButtons.Add(toolStripButtonStatus);
                foreach (ToolStripButton f in toolstripButtons)
                {
                    toolstripBitmaps.Add(new Bitmap(f.Image));
                    toolstripBitmapsGrey.Add(UI.GraphicsUtility.ConvertToGrayscaleColorMatrix(new Bitmap(f.Image)));
                }
            }

            {
                for (int i = 0; i < toolstripButtons.Count; i++)
                {
                    toolstripButtons[i].Checked = false;
                    toolstripButtons[i].Image = toolstripBitmaps[i];
                }
            }
        }

        private void toolStripButtonSearch_Click(object sender, EventArgs e)
        {
            // Opens the search page in the browser with a fresh auth token and the culture id.
            NavigateViaToken(BuildConfiguration.BaseWebURL + "/s/index.php", "cult=" + Configuration.Instance.CultureID);
            UpdateViewMode();
        }

        private void toolStripButtonLiveDisk_Click(object sender, EventArgs e)
        {
            BramevioController.Instance.ShowLiveDisk();
            UpdateViewMode();
        }

        private void toolStripButtonStatus_Click(object sender, EventArgs e)
        {
        }

        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            // Wired to the status button. Opens the panel page with a fresh auth token and the
            // culture id.
            NavigateViaToken(BuildConfiguration.BaseWebURL + "/c/panel.php", "cult=" + Configuration.Instance.CultureID);
            UpdateViewMode();
        }

		private void tabControl1_SelectedIndexChanged_1(object sender, EventArgs e)
		{

		}

        /// <summary>
        /// Resetting each tab's last-initialize time makes its next OnSelected initialize again.
        /// The popup browser is shut down and the field cleared.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (UITab tab in uiTabs)
            {
                tab.FormClosed();
            }

            if (browserWindow != null)
            {
                browserWindow.Shutdown();
                browserWindow = null;
            }
        }

        #region ListviewContextMenu
        /// <summary>
        /// Set by ShowLogPopupMenu when the menu opens; every menu handler below works on this
        /// path.
        /// </summary>
        String rightClickFileSelected = "";

        void OpenFile(object sender, EventArgs e)
        {
            BramevioController.Instance.LaunchURL(rightClickFileSelected);
        }

        void OpenFileFolder(object sender, EventArgs e)
        {
            // The file path is prefixed with "/select," and passed to LaunchURL.
            BramevioController.Instance.LaunchURL("/select," + rightClickFileSelected);
        }

        void ShowServerResponse(object sender, EventArgs e)
        {
            // Shows the stored server reply for the file, or "Unavailable" when there is none.
            String serverResponse = BramevioController.Instance.FileDispatcher.GetServerResponseFor(rightClickFileSelected);
            if (serverResponse != null)
            {
                MessageBox.Show(serverResponse);
            }
            else
            {
                MessageBox.Show("Unavailable");
            }
        }
        
        void AddDAVShortcut(object sender, EventArgs e)
        {
            Utils.CreateSPSShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + Paths.DirectorySeparator, "http://dav.example", "TestDavShortcutSharp");
        }

		private void ArchiveStatus(object sender, EventArgs e)
		{
            BramevioController.Instance.CheckArchiveStatus(rightClickFileSelected);
		}

		private void LowerFilePrioritySelected(object sender, EventArgs e)
		{		
			if (rightClickFileSelected != null)
			{
				BramevioController.Instance.SkipAndLowerPriority(rightClickFileSelected);
			}		
		}

		/// <summary>
		/// Lowers the priority of every file with this extension, then skips and lowers the
		/// selected file itself as well.
		/// </summary>
		private void LowerFilePriorityForExtension(object sender, EventArgs e)
		{
			if (rightClickFileSelected != null)
			{
                BackupQueueManager.Instance.LowerExtensionPriority(Path.GetExtension(rightClickFileSelected));
				// Lower file priority
				LowerFilePrioritySelected(null, null);
			}
		}

        /// <summary>
        /// Builds a new context menu on each right-click. Rows without a path, such as message
        /// rows, get no menu. The server-response item is added only when the file is in the queue
        /// and its last result code is an error.
        /// </summary>
        void ShowLogPopupMenu(DataGridViewCellMouseEventArgs e)
        {
            rightClickFileSelected = GetFilePathFromLog(e.RowIndex);
            
            if (rightClickFileSelected == null || rightClickFileSelected.Length == 0)
            {
                return;
            }

            System.Windows.Forms.ContextMenu popupMenu = new System.Windows.Forms.ContextMenu();
            MenuItem lowerFilePriority = new MenuItem(ResourceText.LowerFilePriority);
            lowerFilePriority.Click += new System.EventHandler(this.LowerFilePrioritySelected);
            popupMenu.MenuItems.Add(lowerFilePriority);

			MenuItem lowerFileTypePriority = new MenuItem(ResourceText.LowerFilePriorityForExtension + Path.GetExtension(rightClickFileSelected));
			lowerFileTypePriority.Click += new System.EventHandler(this.LowerFilePriorityForExtension);
			popupMenu.MenuItems.Add(lowerFileTypePriority);

			popupMenu.MenuItems.Add(new MenuItem("-"));

            MenuItem openFile = new MenuItem(ResourceText.Open);
            openFile.Click += new System.EventHandler(this.OpenFile);
            popupMenu.MenuItems.Add(openFile);

            MenuItem openFolder = new MenuItem(ResourceText.OpenLocalFolder);
            openFolder.Click += new System.EventHandler(this.OpenFileFolder);
            popupMenu.MenuItems.Add(openFolder);

            popupMenu.MenuItems.Add(new MenuItem("-"));

            MenuItem archiveStatus = new MenuItem(ResourceText.ArchiveStatus);
            archiveStatus.Click += new System.EventHandler(this.ArchiveStatus);
            popupMenu.MenuItems.Add(archiveStatus);

            BackupFileInfo info = BackupQueueManager.Instance.FindFile(rightClickFileSelected);
            if ((info != null) && EventLogResultCode.IsResultCodeError(info.lastResultCode))
            {
                MenuItem showServerResponse = new MenuItem(ResourceText.ShowServerResponse);
                showServerResponse.Click += new System.EventHandler(this.ShowServerResponse);
                popupMenu.MenuItems.Add(showServerResponse);
            }

            popupMenu.Show(this, this.PointToClient(Control.MousePosition), LeftRightAlignment.Right);
        }
        #endregion

        private void dataGridViewLog_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A right-click on a valid row selects it first, without opening a closed details
            // pane, then shows the context menu.
            if (e.Button == MouseButtons.Right)
            {
                if ((e.RowIndex >= 0) && ( e.RowIndex < dataGridViewLog.Rows.Count ))
                {
                    ShowRowFileInfo(e.RowIndex, false);
                    ShowLogPopupMenu(e);
                }
            }
        }


        /// <summary>
        /// A splitter within 10 px of the right edge counts as closed; e.g. a width of 800 and a
        /// distance of 795 closes it. Otherwise the pane counts as showing file details only while
        /// it is in FileInfo mode.
        /// </summary>
        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (splitContainer1.SplitterDistance >= splitContainer1.Width - 10)
            {
                ShowingFileInfo = false; 
            }
            else
            {
                if (splitPaneCurrentMode == SplitPaneMode.FileInfo)
                {
                    ShowingFileInfo = true;
                }
            }
        }

        void DoCloseFileInfo()
        {
            // Hide the file info window
            splitContainer1.SplitterDistance = (this.Width + 100);
            ShowingFileInfo = false;
            dataGridViewLog.ClearSelection();
        }

        /// <summary>
        /// Ignores changes made by the ShowingFileInfo setter. A user click closes the pane if
        /// open, or opens it on the newest row.
        /// </summary>
        private void checkBoxFileInfo_CheckedChanged(object sender, EventArgs e)
        {
            if (manuallyCheckingFileInfo)
            {
                return;
            }
            if (ShowingFileInfo)
            {
                DoCloseFileInfo();
            }
            else
            {
                ShowRowFileInfo(0, true);
            }
        }

        /// <summary>
        /// Gives the log three fifths of the form width; e.g. a 1000 px form puts the splitter at
        /// 600.
        /// </summary>
        void ShowPane()
        {
            splitContainer1.SplitterDistance = (int)(this.Width/5f*3f);
        }
        /// <summary>
        /// The splitter is moved only when the pane was closed, so an open pane keeps the width the
        /// user dragged it to.
        /// </summary>
        void DoShowFileInfo(bool trackCurrent)
        {
            SetSplitPaneMode(SplitPaneMode.FileInfo);
            if (!ShowingFileInfo)
            {
                ShowPane();
            }
            ShowingFileInfo = true;
            SetFileInfoTrackCurrentFile(trackCurrent);
        }

        private void ftpRemoteFileList1_DragEnter(object sender, DragEventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("Dragged " + e.ToString());
        }

        private void dataGridViewLog_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Opens the file only if it still exists at the logged path. An IOException during the
            // check or launch is ignored.
            if ((e.RowIndex >= 0) && ( e.RowIndex < dataGridViewLog.Rows.Count ))
            {
                try
                {
                    String fullPath = GetFilePathFromLog(e.RowIndex);
                    if (File.Exists(fullPath))
                    {
				        BramevioController.Instance.LaunchURL(fullPath);
                    }
                }
                catch (System.IO.IOException)
                { }
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            BramevioController.Instance.ShowLiveDisk();
        }

        private void dataGridViewLog_CellContentClick_1(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void buttonPurchaseNow_Click(object sender, EventArgs e)
        {
            // The three account buttons call the same controller method, each with its own action
            // keyword.
            BramevioController.Instance.LaunchAccountRenewURL("purchasenow");
        }

        private void buttonEnterActivationCode_Click(object sender, EventArgs e)
        {
            BramevioController.Instance.LaunchAccountRenewURL("entercode");
        }

        private void buttonRenewAccount_Click(object sender, EventArgs e)
        {
            BramevioController.Instance.LaunchAccountRenewURL("renew");
        }

        private void showTipsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reloads tips in the right pane and reopens it at three fifths of the width.
            SetSplitPaneMode(SplitPaneMode.Tips);
            ShowPane();
        }

        private void buttonClosePanel_Click(object sender, EventArgs e)
        {
            DoCloseFileInfo();
        }

        private void wbSearch_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {

        }


        private void buttonSuspendActivate_Click(object sender, EventArgs e)
        {
            BramevioController.Instance.ToggleActive();
        }

        private void cheToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A version check the user asked for, told apart by its origin value.
            BramevioController.Instance.CheckNewVersion(false, true, CheckNewVersionOrigin.UserSelectedMenu);
        }

        /// <summary>
        /// Base class for tabs. Initialize clears the error flag and then runs DoInitialize.
        /// OnSelected initializes again when the last page load failed or more than five minutes
        /// have passed. lastInitialize starts at default, so the first selection always
        /// initializes.
        /// </summary>
        private abstract class UITab
        {
            private DateTime lastInitialize = default(DateTime);

            public Form1 parent;
            protected bool isPageInError;
            private bool delegateSet;

            public abstract void DoInitialize();

            public virtual void Initialize()
            {
                isPageInError = false;
                DoInitialize();
            }

            protected void wbSearch_NavigateError(Object sender, WebBrowserExtensibility.WebBrowserNavigateErrorEventArgs e)
            {
                isPageInError = true;
            }

            /// <summary>
            /// Attaches the navigate-error handler at most once per tab, even if called with more
            /// than one browser.
            /// </summary>
            protected void InitWebBrowserError(WebBrowserExtensibility.WebBrowser2 b)
            {
                if (!delegateSet)
                {
                    delegateSet = true;
                    b.NavigateError += new WebBrowserExtensibility.WebBrowserNavigateErrorEventHandler(wbSearch_NavigateError);
                }
            }

            public bool IsPageInError()
            {
                return isPageInError;
            }

            public virtual void OnSelected()
            {
                if ( IsPageInError() || (new TimeSpan(DateTime.Now.Ticks - lastInitialize.Ticks).TotalMinutes > 5.0))
                {
                    lastInitialize = DateTime.Now;
                    Initialize();
                }
            }

            public virtual void FormClosed()
            {
                // Resetting to default makes the five-minute test pass, so the next selection
                // initializes the tab again.
                lastInitialize = default(DateTime);
            }
        }

        private class UITabSearch : UITab
        {
            void axBrowser_NavigateError(Object pDisp, ref Object URL, ref Object Frame, ref Object StatusCode, ref bool Cancel)
            {
                // Compares the status code as text and shows a message box only for "404".
                if (StatusCode.ToString() == "404")
                {
                    System.Windows.Forms.MessageBox.Show("Page no found");
                }
            }

            public override void DoInitialize()
            {
                // Loads the search server page with the user's auth data through the parent form.
                parent.InitSearchTab();
            }
            public override void OnSelected()
            {
                base.OnSelected();
            }
        }

        private class UITabBrowse : UITab
        {
            public override void DoInitialize()
            {
            }
        }

        private class UITabStatus : UITab
        {
            public override void DoInitialize()
            {
            }
        }

        private class UITabHelp : UITab
        {
            public override void DoInitialize()
            {
            }
        }

        /// <summary>
        /// Plain status holder. Each method sets the fields for one state, and UpdateUIStatus
        /// copies them to the labels.
        /// </summary>
        private class UIStatus
        {
            public String statusText = "";
            public Color statusColor = Color.Black;
            public String errorDetail = "";
            public bool errorVisible = false;

            public void SetError(String errorDetail)
            {
                // The fixed "Error: " text goes to the status label, while the detail is shown in
                // the link label.
                statusText = "Error: ";
                statusColor = Color.Red;
                this.errorDetail = errorDetail;
                errorVisible = true;
            }

            public void StatusSuspended()
            {
                statusText = ResourceText.Suspended;
                statusColor = Color.Orange;
                errorVisible = false;
            }

            /// <summary>
            /// ES_SYSTEM_REQUIRED without ES_CONTINUOUS only resets the system idle timer, so each
            /// StatusInProgress call keeps the machine awake for one more idle period.
            /// </summary>
            private void AvoidStandby()
            {
                MA.Utility.Kernel32Dll.SetThreadExecutionState(Kernel32Dll.EXECUTION_STATE.ES_SYSTEM_REQUIRED);
            }

            public void StatusInProgress()
            {
                AvoidStandby();
                statusText = ResourceText.BackupInProgress;
                statusColor = Color.Black;
                errorVisible = false;
            }

            /// <summary>
            /// errorVisible is left as it was, so an error link shown earlier stays visible after
            /// completion.
            /// </summary>
            public void StatusComplete()
            {
                statusText = ResourceText.BackupComplete;
                statusColor = Color.Green;
            }
        }

        /// <summary>
        /// The slider is disabled in automatic mode, so this only ever saves a manual value from 0
        /// to 5.
        /// </summary>
        private void trackBarBackupSpeed_Scroll(object sender, EventArgs e)
        {
            Configuration.Instance.ThrottleManual = trackBarBackupSpeed.Value;
            UpdateTrackbarLabel();
        }

        /// <summary>
        /// The slider is re-enabled and the label shown first, and only 99 turns them off again.
        /// Values 2 and 3 share the medium text. A value outside the listed cases keeps the
        /// previous label text.
        /// </summary>
        private void UpdateTrackbarLabel()
        {
            trackBarBackupSpeed.Enabled = true;
            labelThrottle.Visible = true;
            switch (Configuration.Instance.ThrottleManual)
            {
                case 0: labelThrottle.Text = ResourceText.ThrottleVerySlowBackup + "\n" + ResourceText.FastPCSpeed; break;
                case 1: labelThrottle.Text = ResourceText.ThrottleSlowBackup + "\n" + ResourceText.FastPCSpeed; break;
                case 2: labelThrottle.Text = ResourceText.ThrottleMediumBackup + "\n" + ResourceText.FastPCSpeed; break;
                case 3: labelThrottle.Text = ResourceText.ThrottleMediumBackup + "\n" + ResourceText.FastPCSpeed; break;
                case 4: labelThrottle.Text = ResourceText.ThrottleFastBackup + "\n" + ResourceText.MediumPCSpeed; break;
                case 5: labelThrottle.Text = ResourceText.ThrottleVeryFastBackup + "\n" + ResourceText.SlowPCSpeed; break;
                case 99: labelThrottle.Text = ResourceText.ThrottleAuto; trackBarBackupSpeed.Enabled = false; labelThrottle.Visible = false; break;
            }
        }

        /// <summary>
        /// Ticking saves 99 (automatic). Unticking saves the current slider position, e.g. 3 if the
        /// slider was parked there.
        /// </summary>
        private void checkBoxAutoThrottle_CheckedChanged(object sender, EventArgs e)
        {
            Configuration.Instance.ThrottleManual = checkBoxAutoThrottle.Checked ? 99 : trackBarBackupSpeed.Value;
            UpdateTrackbarLabel();
        }
    }
}
