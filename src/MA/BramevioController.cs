/*
 * Runs the tray application: it loads configuration, creates a hidden main window and starts,
 * suspends or restarts the backup engine from tray, hotkey, wizard and shell messages. On program
 * start the backup first gets a light initialization and the full launch waits on a one-shot
 * timer, unless the window is opened first; initialStartupSequenceCompleted decides which path
 * runs the launch. Activate and Suspend switch the active flag, the watcher and a fresh file
 * dispatcher together, and the tray icon follows runningStateManager's state. Calls from other
 * threads reach the UI through mainForm's Invoke or BeginInvoke, so CreateMainWindow must run
 * before them.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Web;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using MA.Model;
using MA.UI;
using System.Net.Sockets;
using System.Timers;
using MA.Model.Network;
using System.Security.Cryptography.X509Certificates;

namespace MA
{
    /// <summary>
    /// Derives from ApplicationContext, so it owns the message loop's lifetime; the constructor
    /// does the whole startup, including a modal wizard when no configuration is found.
    /// </summary>
    public class BramevioController : ApplicationContext
    {
        /// <summary>
        /// Set at the end of CloseProgram; afterwards CloseProgram returns at once and Suspend
        /// stops after posting its first message.
        /// </summary>
        public bool Aborted = false;
        public Form1 mainForm;
        private FSW fswatcher;
        private bool active = false;
        /// <summary>
        /// Assigned in the constructor, so Instance is null until construction has got that far and
        /// refers to the last controller built.
        /// </summary>
        private static BramevioController instance = null;
        private GlobalHotkey HotKey;
        private BackupRunningStateManager runningStateManager;
        public BackupLog BackupLog = new BackupLog();
        /// <summary>
        /// -1 means no countdown; Activate sets 3 and UpdateLaunchBackupStatus counts it down.
        /// </summary>
        private int backup1stActivation = -1;

        private Utility.InterprocessMessages interprocessMessages = new Utility.InterprocessMessages();

        private Wizard wiz = null;
        private Utility.TextResultsLog textResultLog = null;

        /// <summary>
        /// Exists only on the delayed startup path; ShowForm stops it and clears it if the window
        /// is opened before it fires.
        /// </summary>
        private System.Timers.Timer delayStartTimer = null;
        /// <summary>
        /// Stays false until the first full launch, by either the timer, ShowForm or an immediate
        /// start.
        /// </summary>
        private bool initialStartupSequenceCompleted = false;

        public delegate void VoidDelegate();
        public delegate void VoidDelegateParent(Control parent);

        public static BramevioController Instance
        {
            get
            {
                return instance;
            }
        }

        internal FileDispatcherManager FileDispatcher
        {
            get
            {
                return fileDispatcher;
            }
        }

        /// <summary>
        /// Event subscriptions come first so that configuration, account and close events raised
        /// during startup reach this object; instance is set before SetupBackup because code
        /// reached from it calls Instance.
        /// </summary>
        public BramevioController()
        {
            // A window made off the UI thread (the tray balloon of a backup that the status watch
            // found complete) would leave a WindowsFormsSynchronizationContext on that pool thread.
            // Mono's HttpWebRequest continuations that run there then post to the UI thread, which
            // waits for them in a synchronous GetResponse (the Account and Search buttons).
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // Re-creates the global hotkey whenever the advanced configuration changes.
            BramevioApplication.Instance.OnConfigurationAdvancedChanged += new BramevioApplication.VoidDelegate(SetupHotkey);
            BramevioApplication.Instance.OnAccountProblem += new BramevioApplication.AuthProblemDelegate(OnAccountProblem);
            BramevioApplication.Instance.OnAccountProblemMustCheckNature += new BramevioApplication.AuthProblemReturnDelegate(OnAccountProblemCheckType);
            BramevioApplication.Instance.OnTrialToPurchasedTransition += new BramevioApplication.VoidDelegate(OnTrialToPurchasedTransition);
            BramevioApplication.Instance.RequestProgramClose += new BramevioApplication.VoidDelegate(RequestProgramClose);

            instance = this;
            DeviceDetector.Instance.Init();

            Utility.InactiveTimer.Instance.Initialize();
            runningStateManager = new BackupRunningStateManager();

            SetupBackup(true, false);
            SetupHotkey();
            StartFSW();
        }

        /// <summary>
        /// Static flag that lets BringProgramUIToFront tell its outer call from the nested one it
        /// runs through Invoke.
        /// </summary>
        static bool IsInvoking = false;

        public bool IsUIVisible
        {
            get
            {
                // Needs mainForm, which exists only after CreateMainWindow.
                return mainForm.Visible;                
            }
        }
  
        /// <summary>
        /// Set by SerializeBackupStateAndThenSkip so the save in CloseProgram does not run a second
        /// time.
        /// </summary>
        private bool skipSerializeBackupState = false;


        public void CloseProgram()
        {
            if (Aborted)
                return;

            // Suspending first stops the watcher and aborts the dispatcher before the queue and
            // log are saved below.
            Suspend();

            if(notifyIcon != null)
                notifyIcon.Dispose();

            notifyIcon = null;
            BramevioApplication.Instance.ProgramClosing();

            if (mainForm != null)
                mainForm.Close();

            // While a wizard is open (wiz non-null), configuration is not written here.
            if (wiz == null)
                Configuration.Instance.Serialize();

            Utility.NetworkShortcuts.DeleteOldShortcut(Configuration.Instance.DavNetworkLetter);
            // Saves queue and backup log unless skipSerializeBackupState was set.
            DoSerializeBackupState();
            Application.Exit();
            // Set only after exit is requested; any later call returns at the top.
            Aborted = true;
        }

        public void InvokeOnUIThread(VoidDelegateParent del)
        {
            // Synchronous: the caller waits until del has run on the UI thread with mainForm as
            // its parent argument.
            mainForm.Invoke(del, new object[] { mainForm });
        }

        private void BeginInvokeOnUIThread(VoidDelegate del)
        {
            // Queues del on the UI thread without waiting, so it can be called from any thread
            // once mainForm has a handle.
            mainForm.BeginInvoke(del);
        }

        public void UpdateNotifyIconMessage()
        {
            // Builds progress text such as a percentage line plus the queue statistics line.
            string newText = ResourceText.BackupProgress + BackupQueueManager.Instance.GetBackupProgress().ToString() + "%" +
                "\n" + BackupQueueManager.Instance.GetBackupProgressStatMessage(true);
            if (notifyIcon != null)
            {
                // Cut to at most 63 characters; an 80-character text keeps its first 63.
                notifyIcon.SetText(newText.Substring(0, Math.Min(63, newText.Length)));
            }
        }

        public void SkipAndLowerPriority(string path)
        {
            // Needs a dispatcher, which exists only after the first Activate; a file that cannot
            // be skipped gets its queue score multiplied by 0.9, so 100 becomes 90.
            if(!fileDispatcher.SkipFile(path))
                BackupQueueManager.Instance.MultiplyScore(path,0.9);
        }

        /// <summary>
        /// Order-sensitive, case-sensitive comparison: the same folders in another order count as
        /// different.
        /// </summary>
        private bool CompareStringArray(string[] array1, string[] array2)
        {
            if (array1.Length != array2.Length)
                return false;

            for (int c = 0; c < array1.Length; c++)
            {
                if (!array1[c].Equals(array2[c]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the current configuration with the snapshot taken before the wizard; true if
        /// either the backup or the exclude list differs.
        /// </summary>
        private bool FoldersChanged(string[] foldersToBackupOld, string[] foldersToExcludeOld)
        {
            if (!CompareStringArray(Configuration.Instance.FoldersToBackup.ToArray(), foldersToBackupOld))
                return true;

            if (!CompareStringArray(Configuration.Instance.ExcludeFolders.ToArray(), foldersToExcludeOld))
                return true;

                
            return false;
        }


        public void OpenWizard(bool InvokedOnStartup)
        {
            try
            {
                // Snapshot of the folder lists before the wizard can change them, used by
                // FoldersChanged afterwards.
                string[] newBackup = Configuration.Instance.FoldersToBackup.ToArray();
                string[] newExclude = Configuration.Instance.ExcludeFolders.ToArray();
                // Outside startup the backup is suspended while the wizard is open; RestartEngine
                // below resumes it.
                if (!InvokedOnStartup)
                    Suspend();
                wiz = new Wizard(InvokedOnStartup);
                if (mainForm != null) wiz.Owner = mainForm;
                wiz.ForcePromptLoginInfo = InvokedOnStartup;
                wiz.InvokedOnStartup = InvokedOnStartup;                
                // Modal, so the rest of this method runs only after the wizard closes.
                wiz.ShowDialog();
                bool RestartBackup = false;
                if (wiz.Cancelled)
                {                    
                    // Cancelling the first-run wizard ends the program, since there is no
                    // configuration to run with.
                    if (InvokedOnStartup)
                    {
                        CloseProgram();
                        return;
                    }
                    if (Aborted)
                    {                        
                        CloseProgram();
                        return;
                    }
                }
                else
                    RestartBackup = true;
                // Only an accepted wizard outside startup touches the queue: validation runs when
                // folders changed, new crawling runs in either case.
                if (RestartBackup)
                {
                    if (!InvokedOnStartup)
                    {
                        if (FoldersChanged(newBackup, newExclude))
                        {
                            BackupLog.BackupRestarting();
                            BackupQueueManager.Instance.ValidateBackup();
                        }

                        BackupQueueManager.Instance.SpawnInitialCrawling();
                    }
                }

                // Reached after an accepted wizard and after a cancel outside startup, so the
                // backup suspended above is restarted in both cases.
                RestartEngine(InvokedOnStartup);
            }
            finally
            {
                // Cleared on every exit path so CloseProgram writes configuration again and
                // BringProgramUIToFront targets the main window.
                wiz = null;
            }
        }
        
        /// <summary>
        /// SetupBackup with forceStartImmediately true, so no startup delay; with programStartup
        /// true it also reloads configuration and creates the main window.
        /// </summary>
        private void RestartEngine(bool programStartup)
        {
            Suspend();
            SetupBackup(programStartup, true);
        }

        /// <summary>
        /// The outer call marshals itself onto the UI thread of mainForm, or of the wizard when
        /// there is no main window, and the nested call does the work; with neither form nothing
        /// happens.
        /// </summary>
        public void BringProgramUIToFront()
        {
            if (!IsInvoking)
            {
                IsInvoking = true;
                Form f = mainForm;
                if (f == null)
                    f = wiz;
                if (f != null)
                {
                    f.Invoke(new BramevioController.VoidDelegate(BringProgramUIToFront));
                }
                IsInvoking = false;
                return;
            }

            // An open wizard is brought forward instead of the main window.
            if (wiz != null)
            {
                wiz.Activate();
                wiz.BringToFront();
                return;
            }
            else
            {
                ShowForm();
            }
        }

        #region new version
        /// <summary>
        /// One checker object per call, configured and then run.
        /// </summary>
        public void CheckNewVersion(bool PromptOnlyForcedUpgrade, bool forceCheck, Model.Network.CheckNewVersionOrigin checkOrigin)
        {
            CheckNewVersion checker = new CheckNewVersion();
            checker.checkOrigin = checkOrigin;
            checker.PromptOnlyForcedUpgrade = PromptOnlyForcedUpgrade;
            checker.ForceCheck = forceCheck;
            checker.Check();
        }


        #endregion

        #region Scheduling

        /// <summary>
        /// A copy, so that a dialog closed without OK leaves the schedule as it was.
        /// </summary>
        public MELRONIX.Model.SchedulingInfoManaged GetSchedulingInfo()
        {
            // Returns a clone, so edits to the result change nothing until SetSchedulingInfo.
            return (MELRONIX.Model.SchedulingInfoManaged)Configuration.Instance.Schedule.Clone();
        }

        public void SetSchedulingInfo(MELRONIX.Model.SchedulingInfoManaged schedule)
        {
            // Stores the given object itself as the schedule.
            Configuration.Instance.Schedule = schedule;
        }

        #endregion

        #region Icons

        /// <summary>
        /// CloseProgram disposes it and sets it to null, so members that run late check for null.
        /// </summary>
        MA.UI.NotifyIcon notifyIcon = new MA.UI.NotifyIcon();

        /// <summary>
        /// OnlyExit gives a menu with just Exit and no click handlers, Empty gives an empty menu,
        /// Regular gives the full menu with click and double-click handlers.
        /// </summary>
        public enum NotifyIconMode
        {
            OnlyExit,
            Empty,
            Regular
        }

        /// <summary>
        /// Returns the previous status text so a caller can restore it; returns "" once the icon is
        /// gone.
        /// </summary>
        public string SetupNotifyIcon(string statusText,NotifyIconMode mode)
        {
            if (notifyIcon == null) return "";
            string ret = notifyIcon.StatusText;
            switch (mode)
            {
                case NotifyIconMode.OnlyExit:
                    notifyIcon.SetupNotifyIcon(statusText, CreateCMenu_NIcon_Small(), null, null);
                    break;

                case NotifyIconMode.Regular:
                    notifyIcon.SetupNotifyIcon(statusText, CreateCMenu_NIcon(), new EventHandler(maNotifyIcon_Click), new EventHandler(maNotifyIcon_DoubleClick));
                    break;

                case NotifyIconMode.Empty:
                    notifyIcon.SetupNotifyIcon(statusText, new ContextMenu(), null, null);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Raised by ResultLog when a backup completes; records the completion in the backup log.
        /// </summary>
        private void OnBackupComplete()
        {
            Instance.BackupLog.BackupCompleted();
        }

        /// <summary>
        /// Runs its body once: the textResultLog check keeps later SetupBackup calls from
        /// re-initializing the logger or subscribing OnBackupComplete again.
        /// </summary>
        private void InitializeLogs()
        {
            if (textResultLog != null)
                return;
            textResultLog = new MA.Utility.TextResultsLog();

            Logger.Instance.Initialize("Bramevio log", Configuration.UserDataFolder + Utility.Paths.DirectorySeparator + "log.txt");
            Utility.ResultLog.Instance.OnBackupComplete += new Utility.ResultLog.VoidDelegate(OnBackupComplete);
        }

        public void ReInitializeBackup()
        {
            // The status watch stays suspended until this using block ends.
            using (new BackupStatusWatchSuspend())
            {
                BramevioApplication.Instance.OnBackupReinitialized();

                // Order: restart the queue, refresh it, start crawling, then validate.
                BackupQueueManager.Instance.RestartBackup();
                BackupQueueManager.Instance.RefreshBackup();
                BackupQueueManager.Instance.SpawnInitialCrawling();
                BackupQueueManager.Instance.ValidateBackup();
            }
        }

        /// <summary>
        /// Does nothing unless the user answers Yes.
        /// </summary>
        public void RestartBackup()
        {
            if (MessageBox.Show(ResourceText.ConfirmRestartBackup, ResourceText.ProgramName, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            using (new BackupStatusWatchSuspend())
            {
                Suspend();
                BackupLog.BackupRestarting();
                ReInitializeBackup();
                // Restarts the engine without reloading configuration, with an immediate start.
                RestartEngine(false);
            }
        }

        public void ShowResultLog()
        {
            // textResultLog is created by InitializeLogs, which SetupBackup runs.
            textResultLog.Show();
        }

        private void SetupBackup(bool programStartup, bool forceStartImmediately)
        {
            // The catch for a general error shows a message and ends the program, without the
            // wizard path below.
            notifyIcon.Create();
            bool configurationNotFound = false;
            try
            {
                BramevioApplication.Instance.InitializeUserDataFolder();
                // Configuration is read from disk only at program start; restarts keep the
                // in-memory configuration.
                if (programStartup)
                    Configuration.Instance.DeSerialize();               
                
            }
            catch (FileNotFoundException )
            {
                // A missing configuration file is not an error: it leads to the wizard below.
                configurationNotFound = true;
            }
            catch (Exception e)
            {
                configurationNotFound = true;
                MessageBox.Show("Error reading configuration file" + "\n" + e.Message, "Bramevio", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.ExitThread();                
                // Before Application.Run, ExitThread ends no message loop; Exit posts the quit.
                Application.Exit();
                return;
            }
            // Culture, backup log and application state are loaded only at program start.
            if (programStartup)
            {
                Localization.InitializeThreadCulture();
                BackupLog.DeSerialize();
                BramevioApplication.Instance.DeSerializeState();
            }
            InitializeLogs();
           
            if (configurationNotFound)
            {
                SetupNotifyIcon(ResourceText.Configuration, NotifyIconMode.OnlyExit);
                // If the wizard is accepted, OpenWizard calls RestartEngine, which re-enters this
                // method; if it is cancelled the program closes.
                OpenWizard(true);
                return;
            }
           
            // The main window is built once at startup and reused by later restarts.
            if (programStartup)
            {
                CreateMainWindow();
            }

            BramevioApplication.Instance.CreateDavShortcut();

            Program.ExecuteCommandLineCommands();

            // Launch comes after the main window exists because the delay timer and Activate use
            // mainForm.
            LaunchBackup(programStartup, forceStartImmediately);
            CheckLoginState();
            // At startup the version check prompts only for forced upgrades.
            CheckNewVersion(true, false, Model.Network.CheckNewVersionOrigin.BramevioStarted);
        }

        /// <summary>
        /// ConnectionProblems maps to Error, Suspended to Inactive and every other state to Active;
        /// Complete also shows the completion balloon.
        /// </summary>
        private void UpdateTrayIconState()
        {
            MA.UI.NotifyIcon.TrayIconState s = MA.UI.NotifyIcon.TrayIconState.Active;
                    
            if (runningStateManager.BackupState == BackupRunningState.ConnectionProblems)
                s = MA.UI.NotifyIcon.TrayIconState.Error;
            else if (runningStateManager.BackupState == BackupRunningState.Suspended)
                s = MA.UI.NotifyIcon.TrayIconState.Inactive;
                    
            if (notifyIcon == null)
                return;
            notifyIcon.SetState(s);
            if (runningStateManager.BackupState == BackupRunningState.Complete)
            {
                notifyIcon.BackupCompletedMessage();
            }
        }



        /// <summary>
        /// Subscribes to OnStateChanged once, however often launches call it.
        /// </summary>
        private void InitializeNotifyIcon(bool silent)
        {
            runningStateManager.OnStateChanged -= UpdateTrayIconState;
            runningStateManager.OnStateChanged += UpdateTrayIconState;

            // Resets the tray menu to the full Regular menu with an initializing status; silent
            // skips the startup balloon.
            SetupNotifyIcon(ResourceText.InitializingBackup + "...",NotifyIconMode.Regular);
            notifyIcon.SetHandler(new EventHandler(maNotifyIcon_BalloonTipClicked));
            if (!silent)
                notifyIcon.NotifyIconStartup();
        }


        private void DoLaunchBackup(bool doDeserialize, bool showUI)
        {
            Localization.InitializeThreadCulture();
            // Suspends any previous run so the queue is initialized while nothing is dispatching.
            Suspend();
            // Tray notifications are off during queue initialization and turned back on before the
            // icon is reset.
            notifyIcon.NotificationsActive = false;
            BackupQueueManager.Instance.Initialize(doDeserialize, showUI);
            notifyIcon.NotificationsActive = true;            
            InitializeNotifyIcon(false);
            // Starts dispatching only after the queue is initialized.
            Activate();
        }
      
        private void LaunchBackup(bool programStartup, bool forceStartImmediately)
        {
            // Startup without a forced start does a light queue initialization and a silent tray
            // icon, and delays the full launch.
            if (programStartup && !forceStartImmediately)
            {
                //perform light backup stuff
                BackupQueueManager.Instance.Initialize(false, false);
                InitializeNotifyIcon(true);

                //queue real backup stuff after a delay
                delayStartTimer = new System.Timers.Timer(BuildConfiguration.DebuggingVeryFastUploading?(15 * 1000):(BuildConfiguration.InitialStartupDelayMinutes * 60 * 1000));
                // Fires once only, on the UI thread through the main window.
                delayStartTimer.AutoReset = false;
                // mainForm was created by CreateMainWindow earlier in SetupBackup, so Elapsed is
                // marshalled through it.
                delayStartTimer.SynchronizingObject = mainForm;
                delayStartTimer.Elapsed += delayStartTimer_Elapsed;
                delayStartTimer.Start();
            }
            else
            {
                // Marked complete before launching, so ShowForm never reaches for a timer on this
                // path.
                initialStartupSequenceCompleted = true;
                DoLaunchBackup(programStartup, true);
            }
        }

        /// <summary>
        /// Full launch with queue deserialization; showUI is true when the user opened the window,
        /// false from the timer.
        /// </summary>
        private void DoLaunch(bool showUI)
        {
            initialStartupSequenceCompleted = true;
            DoLaunchBackup(true, showUI);
        }

        void delayStartTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // ShowForm may have launched already while this call waited for the UI thread.
            if (!initialStartupSequenceCompleted)
                DoLaunch(false);
        }

        #endregion

        #region Tray Icon code

        /// <summary>
        /// Right clicks are ignored so the context menu opens without also showing the window;
        /// double clicks and balloon clicks reuse this handler.
        /// </summary>
        private void maNotifyIcon_Click(object sender, EventArgs e)
        {
            if (e is MouseEventArgs && ((MouseEventArgs)e).Button == MouseButtons.Right)
                return;

            ShowForm();
        }

        private void maNotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            maNotifyIcon_Click(sender, e);
        }

        private void maNotifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            maNotifyIcon_Click(sender, e);
        }

        /// <summary>
        /// Exit-only menu used while the first-run wizard is pending.
        /// </summary>
        private ContextMenu CreateCMenu_NIcon_Small()
        {
            ContextMenu cm = new ContextMenu();
            MenuItem miExit = new MenuItem(MA.UI.ResourceText.MenuExit);
            miExit.Click += new EventHandler(miExit_Click);
            cm.MenuItems.Add(miExit);
            return cm;
        }

        public bool IsActive()
        {
            return active;
        }

        public void ToggleActive()
        {
            if (active)
                Suspend();
            else
                Activate();
        }

        /// <summary>
        /// The Suspend/Activate label reflects active when the menu is built; Suspend and Activate
        /// update it later through SetActivateSuspendMenu.
        /// </summary>
        private ContextMenu CreateCMenu_NIcon()
        {
            ContextMenu cm = new ContextMenu();

            MenuItem miExit = new MenuItem(MA.UI.ResourceText.MenuExit);
            miExit.Click += new EventHandler(miExit_Click);

            MenuItem miSuspend;
            if (active)
                miSuspend = new MenuItem(MA.UI.ResourceText.MenuSuspend);
            else
                miSuspend = new MenuItem(MA.UI.ResourceText.MenuActivate);
            miSuspend.Click += new EventHandler(miSuspend_Click);

            MenuItem miStatus = new MenuItem(MA.UI.ResourceText.MenuStatus);
            miStatus.Click += new EventHandler(miStatus_Click);

            MenuItem miLiveDrive = new MenuItem(MA.UI.ResourceText.MyLiveDrive);
            miLiveDrive.DefaultItem = true;
            miLiveDrive.Click += new EventHandler(onClickShowLiveDisk);

            string s = MA.UI.ResourceText.TrayMenuSearch;
            // With a hotkey set, its text follows a tab, e.g. "\tCtrl+Q", so the menu shows it
            // aligned as a shortcut.
            if (HotKey != null)
                s += "\t" + HotKey.GetHotkeyString();
            MenuItem miSearch = new MenuItem(s);
            miSearch.Click += new EventHandler(miSearch_Click);

            
            MenuItem miConfiguration = new MenuItem(MA.UI.ResourceText.Configuration);
            miConfiguration.Click += new EventHandler(trayMenuConfiguration);

            cm.MenuItems.Add(miLiveDrive);
            cm.MenuItems.Add(new MenuItem("-"));
            cm.MenuItems.Add(miSearch);
            cm.MenuItems.Add(new MenuItem("-"));
            cm.MenuItems.Add(miStatus);
            cm.MenuItems.Add(miSuspend);
            cm.MenuItems.Add(new MenuItem("-"));
            cm.MenuItems.Add(miConfiguration);
            cm.MenuItems.Add(new MenuItem("-"));
            cm.MenuItems.Add(miExit);

            return cm;
        }

        public void ShowConfiguration()
        {
            // The window is shown first so the wizard gets mainForm as its owner.
            ShowForm();
            Instance.OpenWizard(false);
        }

        public void Suspend()
        {
            // Suspending twice is a no-op.
            if (!active)
                return;
            Utility.ResultLog.Instance.OnMessagePosted.Invoke(ResourceText.Suspending + "...");
            // Once the program is closing, only the message above is posted.
            if (Aborted)
                return;
            notifyIcon.SetActivateSuspendMenu(ResourceText.Activate);            
            // The queue is suspended and its polling released before the watcher and dispatcher
            // stop.
            BackupQueueManager.Instance.SuspendQueueAndUnblockPolling(true);
            active = false;
            if (fswatcher != null)
                fswatcher.Stop();

            if (fileDispatcher != null)
                fileDispatcher.Abort();

            if (Utility.ResultLog.Instance.OnBackupSuspended != null)
                Utility.ResultLog.Instance.OnBackupSuspended.Invoke();

            if (!Aborted)
            {
                notifyIcon.SetText(ResourceText.ProgramName + "\n" + ResourceText.BackupSuspended);
            }
            Utility.ResultLog.Instance.OnMessagePosted.Invoke(ResourceText.BackupSuspended);
            BramevioApplication.Instance.OnActiveStatusChanged();
        }

        public void SuspendFromOtherThread()
        {
            if (Aborted)
                return;

            if (mainForm == null)
                return;
            // Synchronous call onto the UI thread; does nothing while closing or before the main
            // window exists.
            mainForm.Invoke(new BramevioController.VoidDelegate(Suspend));
        }

        public void AskRefreshBackup(bool InvokedOnStartup)
        {
            // Refreshes the queue only when called for startup.
            if (InvokedOnStartup)
                BackupQueueManager.Instance.RefreshBackup();
        }

        private void StartFSW()
        {
            // The old watcher is stopped before it is replaced, so only one runs.
            if (fswatcher != null)
            {
                fswatcher.Stop();
            }
            fswatcher = new FSW();
        }

        /// <summary>
        /// Null until the first Activate; each Activate replaces it, and Suspend aborts it but
        /// keeps the reference.
        /// </summary>
        private FileDispatcherManager fileDispatcher = null;

        private void Activate()
        {
            // A new dispatcher per activation, since Suspend aborts the previous one.
            fileDispatcher = new FileDispatcherManager();
            Configuration.Instance.BackupStatistics.ResetSession();
            notifyIcon.SetActivateSuspendMenu(ResourceText.MenuSuspend);
            // Starts the countdown that UpdateLaunchBackupStatus uses to report a complete backup.
            backup1stActivation = 3;

            Utility.ResultLog.Instance.OnMessagePosted.Invoke(ResourceText.InitializingBackup + "...");
            // The queue is resumed before the watcher restarts and the dispatcher launches.
            BackupQueueManager.Instance.SuspendQueueAndUnblockPolling(false);            
            active = true;
            StartFSW();
            // Upload progress goes to the main window, so mainForm must exist.
            fileDispatcher.OnUploadProgress += mainForm.OnUploadProgress;
            fileDispatcher.Launch();
            notifyIcon.SetText(ResourceText.ProgramName + "\n" + ResourceText.ClickForProperties);
            BramevioApplication.Instance.OnActiveStatusChanged();
        }

        /// <summary>
        /// Counts down from 3 per call: 3→2, 2→1, 1→0; on the third call the counter returns to -1
        /// and, if nothing is left to back up, a completion message is posted.
        /// </summary>
        public void UpdateLaunchBackupStatus()
        {
            if (backup1stActivation != -1)
            {
                if (--backup1stActivation <= 0)
                {
                    backup1stActivation = -1;
                    if (BackupQueueManager.Instance.NumToBackup == 0)
                    {
                        Utility.ResultLog.Instance.OnMessagePosted.Invoke(ResourceText.BackupIsComplete);
                    }
                }
            }
        }

        private void miSuspend_Click(object sender, EventArgs e)
        {
            ToggleActive();
        }

        /// <summary>
        /// Shows the window on its default tab.
        /// </summary>
        private void mi8_Click(object sender, EventArgs e)
        {
            ShowForm();
            mainForm.FocusDefaultTab();
        }
        private void onClickShowLiveDisk(object sender, EventArgs e)
        {
            Instance.ShowLiveDisk();
        }

        private void miStatus_Click(object sender, EventArgs e)
        {
            ShowForm();
            mainForm.FocusOnStatusTab();
        }

        private void miSearch_Click(object sender, EventArgs e)
        {
            ShowForm();
            mainForm.FocusDefaultTab();
        }
        private void trayMenuConfiguration(object sender, EventArgs e)
        {
            ShowConfiguration();
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            CloseProgram();
        }

        #endregion

        #region Program lifestyle

        /// <summary>
        /// Saves queue and backup log, unless saving was already done and locked by
        /// SerializeBackupStateAndThenSkip.
        /// </summary>
        private void DoSerializeBackupState()
        {
            if (skipSerializeBackupState)
                return;
            BackupQueueManager.Instance.OnClose();
            BackupLog.Serialize();
        }

        public void SerializeBackupStateAndThenSkip()
        {
            DoSerializeBackupState();
            // Never cleared in this class, so every later save, including the one in CloseProgram,
            // is skipped.
            skipSerializeBackupState = true;
        }

        #endregion

        #region Main Form Management

        private void CreateMainWindow()
        {
            mainForm = new Form1();
            mainForm.OnUIRefresh += new Form1.VoidDelegate(UpdateNotifyIconMessage);
            // The window is made hidden; it is shown only through ShowForm.
            mainForm.ShowInTaskbar = true;

            mainForm.WindowState = FormWindowState.Normal;
            mainForm.OnTerminateProgram += new Form1.VoidDelegate(CloseProgram);
            // After the window closes it is hidden, and the object stays in mainForm for reuse.
            mainForm.Closed += new EventHandler(mainForm_Closed);
            mainForm.Visible = false;
            // Reading Handle creates the window handle while the form is hidden, which Invoke,
            // BeginInvoke and the timer's SynchronizingObject need.
            IntPtr h = mainForm.Handle;
            interprocessMessages.OnMessageReceived += new Utility.InterprocessMessages.OnMessageReceivedDelegate(OnMessageReceivedFromShell);
            // Shell messages arrive through OnMessageReceivedFromShell once this is created.
            interprocessMessages.Create();
        }

        private void DoUploadNow(string filename)
        {
            MA.Utility.ResultLog.Instance.OnPathMessagePosted.Invoke(filename, MA.UI.ResourceText.ManualUploadingFileFromShellExtension);
            BackupQueueManager.Instance.UploadNow(filename);
        }

        

        /// <summary>
        /// Every message shows the window; tags "sendFile", "sendFileToFriend" and "fileInfo" add
        /// actions, any other tag does nothing more.
        /// </summary>
        internal void OnMessageReceivedFromShell(string tag, string message)
        {
            ShowForm();
            if (tag.Equals("sendFile"))
            {
                DoUploadNow(message);
                mainForm.ShowFileInfo(message, false);
            }
            else if (tag.Equals("sendFileToFriend"))
            {
                DoUploadNow(message);
                string cs = "";
                long ts = 0;
                // If the ID or file size cannot be read, the URL carries cs empty and ts 0.
                try
                {
                    cs = new MemoID(message).StringID;
                    ts = new FileInfo(message).Length;
                }
                catch (Exception) { }

                // The path is URL-encoded, so C:\a b.txt becomes C%3a%5ca+b.txt, followed by
                // &ts=size&cs=ID.
                mainForm.ShowURLInPopup(BuildConfiguration.SenditURL, Configuration.Instance.GetSenditURL() + HttpUtility.UrlEncode(message) + @"&ts=" + ts + @"&cs=" + cs);
            }
            else if (tag.Equals("fileInfo"))
            {
                // A file not found in the queue gets a message box, and the archive status popup
                // opens in either case.
                if (!mainForm.ShowFileInfo(message, false))
                {
                    System.Windows.Forms.MessageBox.Show(ResourceText.FileNotInQueue);
                }
                CheckArchiveStatus(message);
            }
        }
        public void CheckArchiveStatus(string path)
        {
            mainForm.ShowURLInPopup(BuildConfiguration.SearchServer + @"results.php", Configuration.Instance.GetUrlFileInfo() + HttpUtility.UrlEncode(path));            
        }

        
        public void ShowForm()
        {
            // Opening the window before the startup delay ends launches the full backup now and
            // drops the timer.
            if (!initialStartupSequenceCompleted)
            {
                delayStartTimer.Stop();
                delayStartTimer = null;
                DoLaunch(true);
            }

            // Only a hidden or minimized window is restored; a visible normal window is just
            // activated below.
            if (!mainForm.Visible || mainForm.WindowState == FormWindowState.Minimized)
            {
                BackupQueueManager.Instance.AllowCrawlerToStartNowWithoutWaiting();
                mainForm.ShowInTaskbar = true;
                // Minimized then Normal restores the window; a maximized window keeps its state.
                if (mainForm.WindowState != FormWindowState.Maximized)
                {
                    mainForm.WindowState = FormWindowState.Minimized;
                    mainForm.WindowState = FormWindowState.Normal;
                }
                mainForm.Visible = true;
                mainForm.Show();
            }
            mainForm.Activate();
            mainForm.BringToFront();
        }

        private void mainForm_Closed(object sender, EventArgs e)
        {
            mainForm.Hide();
        }

        protected override void ExitThreadCore()
        {
            // Closes the main window before the base class ends the message loop.
            if (mainForm != null)
                mainForm.Close();
            
            base.ExitThreadCore();
        }

        #endregion

        public void LaunchWebURL(string url)
        {
            LaunchURL(url, false);
        }

        public void LaunchURL(string url)
        {
            LaunchURL(url, true);
        }

        /// <summary>
        /// With useExplorer the URL is passed to explorer.exe as an argument; otherwise the shell
        /// opens it directly.
        /// </summary>
        public void LaunchURL(string url, bool useExplorer)
        {
            Process p = new Process();
            p.StartInfo.UseShellExecute = true;
            if (useExplorer)
            {
                p.StartInfo.FileName = "explorer.exe";
                p.StartInfo.Arguments = url ;
            }
            else
                p.StartInfo.FileName = url;
            try
            {
                p.Start();
            }
            catch (System.ComponentModel.Win32Exception e)
            {
				ErrorHandling.Instance.ReportError(e);
            }
        }

        public void ShowLiveDisk()
        {
            // Reports an error when the drive shortcut cannot be launched.
            if(!MA.Utility.NetworkShortcuts.LaunchDavShortcut(Configuration.Instance.DavNetworkLetter))
                ErrorHandling.Instance.ReportError(ResourceText.ErrorCreatingBramevioVirtualDriveShortcut);
        }

        public void RestartProgram()
        {
            //we need to serialize the backup state because 
            //FileWrite is not an atomic operation. Save at the
            //precise moment of closing the ui may yield a duplicate entry
            //in the clientsideidlist. However, if we skip serialization
            //then ClientSideFileID will not be at a correct value and
            //the whole backup structure will break down
            SerializeBackupStateAndThenSkip();
            // Runs before the new process starts.
            Program.CloseSingleInstanceChecking();
            Process p = new System.Diagnostics.Process();
            p.StartInfo.UseShellExecute = false;
            // Starts the same executable with no arguments.
            p.StartInfo.FileName = Process.GetCurrentProcess().MainModule.FileName;
            p.StartInfo.Arguments = "";
            p.Start();
            // CloseProgram skips the save already done above.
            CloseProgram();
        }


        private void OnAccountProblem(MA.Model.Network.UserAuthError userAuthError)
        {
            // Any error sets the account-problem flag; UserAuthErrorNoError clears it.
            if (userAuthError != Model.Network.UserAuthError.UserAuthErrorNoError)
            {
                Configuration.AccountProblem = true;
                TimeSpan delta = new TimeSpan(DateTime.Now.Ticks - Configuration.Instance.dateOfLastAccountStatusPrompt.Ticks);
                // Prompts at most once per day: a last prompt 30 hours ago gives 1.25 days and
                // prompts and records now, 20 hours ago does not.
                if (delta.TotalDays > 1)
                {
                    Configuration.Instance.dateOfLastAccountStatusPrompt = DateTime.Now;
                    // Mode becomes "autopopup&accountState=" plus the error name.
                    LaunchAccountRenewURL("autopopup&" + "accountState=" + userAuthError.ToString());
                }
            }
            else
                Configuration.AccountProblem = false;
        }


        /// <summary>
        /// Blocking account check; if the server reports no error, Generic is returned, so callers
        /// always get an error value.
        /// </summary>
        private MA.Model.Network.UserAuthError OnAccountProblemCheckType()
        {
            CheckLogin checkLogin = new CheckLogin();
            Model.Network.UserAuthError authError = checkLogin.CheckAccountStateBlocking(Configuration.Instance.UserName, Configuration.Instance.PassWord);
            if (authError == Model.Network.UserAuthError.UserAuthErrorNoError)
                return MA.Model.Network.UserAuthError.UserAuthErrorGeneric;
            return authError;
        }

        public void LaunchAccountRenewURL(string urlModifier)
        {
            // Builds the purchase URL as base?un=user&mode=modifier.
            LaunchWebURL(BuildConfiguration.PurchaseWebserviceURL +
                "?un=" + Configuration.Instance.UserName + "&mode=" + urlModifier);            
        }

        private void OnTrialToPurchasedTransition()
        {
            BackupQueueManager.Instance.RefreshBackup();
        }

        private void RequestProgramClose()
        {
            // Queued rather than run inline, so CloseProgram always runs on the UI thread.
            BeginInvokeOnUIThread(new VoidDelegate(CloseProgram));
        }

        public void CheckLoginState()
        {
            CheckLogin checkLogin = new CheckLogin();
            checkLogin.Check(Configuration.Instance.UserName, Configuration.Instance.PassWord);
        }

        private void SetupHotkey()
        {
            // The old hotkey is released before a new one is registered.
            if (HotKey != null)
                HotKey.Close();
            HotKey = new GlobalHotkey();
            HotKey.HotkeySelected += new GlobalHotkey.VoidDelegate(HotKey_HotKeyPressed);
            HotKey.Setup();
        }

        private void HotKey_HotKeyPressed()
        {
            // Marshals the hotkey action onto the UI thread with mainForm as parent.
            mainForm.BeginInvoke(new BramevioController.VoidDelegateParent(DoHotKey), mainForm);
        }

        private void DoHotKey(Control parent)
        {
            // Toggles: a visible window is closed (and hidden by mainForm_Closed), otherwise the
            // window opens on the search tab.
            if ((mainForm != null) && mainForm.Visible)
            {
                mainForm.Close();
            }
            else
            {
                ShowForm();
                mainForm.FocusOnSearchTab();
                mainForm.InitSearchTab();
            }
        }

    }
}
