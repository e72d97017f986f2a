/*
 * Wraps a Windows Forms tray icon for the program. The inner icon is null until Create runs, so
 * Create must come before SetupNotifyIcon, SetState, SetHandler or showing balloons. State changes
 * pick one of three icons and apply it on the UI thread. Clicks, double-clicks and balloon clicks
 * are forwarded to the registered handlers only while notifications are active. Balloons report
 * startup scanning progress and, at most every six hours, backup completion.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MA.Model;
using MA.Utility;
 
namespace MA.UI
{
    class NotifyIcon : IDisposable
    {
        private Icon iconActive;
        private Icon iconGrayed;
        private Icon iconError;
        public enum TrayIconState { Active, Inactive, Error };

        /// <summary>
        /// Starts as Active, so an initial SetState(Active) changes nothing.
        /// </summary>
        private TrayIconState trayIconState = TrayIconState.Active;
        private System.Windows.Forms.NotifyIcon maNotifyIcon;
        private bool handlerAlreadySet = false;
        public string StatusText = "";
        private bool notificationsActive = true;
        private EventHandler baloonHandler;
        private EventHandler clickHandler;
        private EventHandler doubleClickHandler;
        private ContextMenu menuBack;

        public NotifyIcon()
        {
            // The Icon(Type, string) constructor finds the embedded resource in that type's
            // assembly, scoped by the type's namespace.
            iconActive = new Icon(typeof(BramevioController), "Resources.notify.ico");
            iconGrayed = Properties.Resources.notifyInactive;
            iconError = Properties.Resources.notifyError;
        }

        void DoSetState(Control control)
        {
            switch (trayIconState)
            {
                case TrayIconState.Error:
                    maNotifyIcon.Icon = iconError;
                    break;
                case TrayIconState.Active:
                    maNotifyIcon.Icon = iconActive;
                    break;
                case TrayIconState.Inactive:
                    maNotifyIcon.Icon = iconGrayed;
                    break;
            }
        }

        public void SetState(TrayIconState trayIconState)
        {
            // An unchanged state skips marshalling to the UI thread.
            if (trayIconState == this.trayIconState)
                return;
            this.trayIconState = trayIconState;

            BramevioController.Instance.InvokeOnUIThread(DoSetState);
        }

        public void SetupNotifyIcon(string statusText, ContextMenu contextMenu, EventHandler clickHandler, EventHandler doubleClickHandler)
        {
            StatusText = statusText;
            maNotifyIcon.Icon = iconActive;
            maNotifyIcon.ContextMenu = contextMenu;
            maNotifyIcon.Text = ResourceText.ProgramName;
            // The tooltip becomes the program name, then the status text on a new line if it is
            // not empty.
            if (statusText.Length > 0)
                maNotifyIcon.Text += "\n" + statusText;
            maNotifyIcon.Visible = true;
            maNotifyIcon.Click += ClickEventHandler;
            maNotifyIcon.DoubleClick += DoubleClickEventHandler;
            // Handlers are combined with any passed earlier rather than replacing them.
            if (clickHandler != null)
                this.clickHandler += clickHandler;
            if (doubleClickHandler != null)
                this.doubleClickHandler += doubleClickHandler;
        }

        public void SetText(string text)
        {
            if (maNotifyIcon == null)
                return;
            maNotifyIcon.Text = text;
        }

        public void SetActivateSuspendMenu(string text)
        {
            if (maNotifyIcon != null && maNotifyIcon.ContextMenu != null)
            {
                // Needs at least six items; index 5 is the suspend/resume entry, and shorter menus
                // are left alone.
                if (maNotifyIcon.ContextMenu.MenuItems.Count > 5)
                    maNotifyIcon.ContextMenu.MenuItems[5].Text = text; // suspended/resume
            }
        }
        
        public void SetHandler(EventHandler clickHandler)
        {
            // Only the first call takes effect; handlers passed later are ignored.
            if (handlerAlreadySet)
                return;
            handlerAlreadySet = true;
            maNotifyIcon.BalloonTipIcon = ToolTipIcon.Info;
            maNotifyIcon.BalloonTipClicked += new System.EventHandler(BaloonEventHandler);
            baloonHandler += clickHandler;

        }


        /// <summary>
        /// While notifications are off, the context menu is hidden and restored later from
        /// menuBack, which only the first of repeated offs keeps. Turning them on before ever
        /// turning them off sets the menu to null.
        /// </summary>
        public bool NotificationsActive
        {
            set { 
                if (!value)
                {
                    if (notificationsActive)
                        menuBack = maNotifyIcon.ContextMenu;
                    maNotifyIcon.ContextMenu = null;
                    notificationsActive = false;
                }
                else
                {
                    notificationsActive = true;
                    maNotifyIcon.ContextMenu = menuBack;
                }
            }
        }

        void BaloonEventHandler(object sender, EventArgs e)
        {
            // Balloon clicks are dropped while notifications are off, like the click and
            // double-click paths below.
            if (!notificationsActive)
                return;
            baloonHandler(sender, e);
        }

        void ClickEventHandler(object sender, EventArgs e)
        {
            if (!notificationsActive)
                return;
            if (clickHandler != null)
                clickHandler(sender, e);
        }


        void DoubleClickEventHandler(object sender, EventArgs e)
        {
            if (!notificationsActive)
                return;
            if (doubleClickHandler != null)
                doubleClickHandler(sender, e);
        }

        private DateTime timeLastBackupCompletedMessage = new DateTime();
        public void BackupCompletedMessage()
        {
            // The field starts at the default DateTime, so the first call always shows the
            // balloon. Afterwards more than six hours must pass before the next one is shown.
            if ((DateTime.Now - timeLastBackupCompletedMessage).TotalHours > 6)
            {
                timeLastBackupCompletedMessage = DateTime.Now;
                string text = ResourceText.BackupCompleted;
                if (Configuration.Instance.IsTrialUser)
                {
                    // Trial users get a second line with the trial byte limit formatted as a size.
                    text += "\n" +
                            string.Format("(" + ResourceText.TrialBackupCompleted + ")",
                                          UnitsFormatting.GetFileSizeFormatted(
                                              BuildConfiguration.TrialVersionMaxBytes));
                }
                ShowBalloon(text, 30000);
            }
        }

        public void NotifyIconStartup()
        {
            string notifyText = ResourceText.Crawling + "...";
            if (BackupQueueManager.Instance.NumFiles > 0)
            {
                notifyText = ResourceText.ScanInProgress + ": " +
                             BackupQueueManager.Instance.NumFiles + " " + ResourceText.Files +
                             " (" +
                             string.Format("{0:#,##0;(#,##0);Zero}", BackupQueueManager.Instance.GetTotalSize()/UnitsFormatting.MbBytes) +
                             " Mb)";
            }
            notifyText += "\n" + ResourceText.BackupInProgress;
            // Timeout is in milliseconds: one second here, 30 seconds for the completion balloon.
            ShowBalloon(notifyText, 1000);
        }

        private void ShowBalloon(string text, int timeout)
        {
            maNotifyIcon.BalloonTipText = text;
            maNotifyIcon.BalloonTipTitle = ResourceText.ProgramName;
            maNotifyIcon.ShowBalloonTip(timeout);
        }

        public void Dispose()
        {
            if (maNotifyIcon != null)
            {
                maNotifyIcon.Dispose();
                // Nulling the field makes SetText and SetActivateSuspendMenu silently do nothing
                // afterwards.
                maNotifyIcon = null;
            }
        }

        public void Create()
        {
            // Disposes any previous icon first; the new instance has no icon, menu or handlers
            // until SetupNotifyIcon runs again.
            if (maNotifyIcon != null)
                maNotifyIcon.Dispose();
            maNotifyIcon = new System.Windows.Forms.NotifyIcon();

        }

    }
}
