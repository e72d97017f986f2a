/*
 * Bridges a Windows Forms UI to native routines in Module1 through a singleton reached via
 * Instance. Configuration values (backup folders, credentials, MaxCrawlingFileSize,
 * ThrottleManual) are pushed into native calls in a fixed order. Commands such as page display,
 * suspend and backup restart are forwarded the same way. Notifications are sent back to the UI
 * thread by BeginInvoke on the control given to SetAsyncInvoke, which must be called before any
 * notification method. The constructor allocates a native LogReceiver bound to the instance, and
 * several members return fixed values or do nothing.
 */
using MA;
using MA.Model;
using MA.Model.Network;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MA
{
	public partial class BramevioController : IDisposable
	{
        /// <summary>
        /// The updateExisting flag is marshalled as a one-byte bool for native callers.
        /// </summary>
        public delegate void LogPostDelegate(EventLog logEvent, [MarshalAs(UnmanagedType.U1)] bool updateExisting);
        public delegate void OnAccountProblemDelegate(UserAuthError error);
        public delegate void OnCheckVersionDownloadURLDelegate(string downloadURL);
        /// <summary>
        /// The one-byte bool result tells AssureServiceIsRunning whether to check the service
        /// again.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool OnFailedConnectionToServicePromptDelegate();
        public delegate void OnUITrialToPurchasedTransitionDelegate();
        public delegate void OnUploadProgressDelegate(string path, float progress, string bandwidth);
        public delegate void RunningStateChangedDelegate(BackupRunningState state);
        public delegate void TextFilenameMessagePostedDelegate(string filename, string text);
        public delegate void TextMessagePostedDelegate(string text);
        public delegate void VoidDelegate();

        /// <summary>
        /// Backing field for Instance, filled on the first read.
        /// </summary>
        private static BramevioController _instance;
        /// <summary>
        /// Native receiver created by the constructor and bound to this controller; it stays null
        /// when the 64-byte allocation returns null.
        /// </summary>
        private unsafe LogReceiver* logReceiver;
        /// <summary>
        /// Control whose thread runs notification callbacks; notification methods read its Created
        /// property, so it must be set first.
        /// </summary>
        public Control uiControl;
        /// <summary>
        /// Callback fields are invoked on the UI thread by the notification methods, except
        /// OnFailedConnectionToServicePrompt, which is called directly.
        /// </summary>
        public BramevioController.LogPostDelegate OnLogPosted;
        public BramevioController.OnUITrialToPurchasedTransitionDelegate OnUITrialToPurchasedTransition;
        public BramevioController.TextMessagePostedDelegate OnTextMessagePosted;
        public BramevioController.OnAccountProblemDelegate OnAccountProblem;
        public BramevioController.TextFilenameMessagePostedDelegate OnTextFilenameMessagePosted;
        public BramevioController.OnUploadProgressDelegate OnUploadProgress;
        public BramevioController.VoidDelegate OnActiveStatusChangedDelegate;
        public BramevioController.OnFailedConnectionToServicePromptDelegate OnFailedConnectionToServicePrompt;
        public BramevioController.VoidDelegate OnFileExcludedFromBackupDelegate;
        public BramevioController.RunningStateChangedDelegate OnStateChanged;
        public BramevioController.OnCheckVersionDownloadURLDelegate OnCheckVersionDownloadURL;

        /// <summary>
        /// When running is false, the settings are pushed but wn is skipped, so restartEngine has
        /// no effect.
        /// </summary>
        private void DoApplyConfiguration([MarshalAs(UnmanagedType.U1)] bool running, [MarshalAs(UnmanagedType.U1)] bool restartEngine)
		{
			this.SetBackupFolders();
			this.SetCredentials();
            global::Module1.wm(Configuration.Instance.MaxCrawlingFileSize);
			global::Module1.wl(Configuration.Instance.ThrottleManual);
			if (running)
			{
				global::Module1.wn(restartEngine);
			}
		}
		/// <summary>
		/// Pushes only the size and throttle values, without folders or credentials.
		/// </summary>
		private void SetThrottle()
		{
            global::Module1.wm(Configuration.Instance.MaxCrawlingFileSize);
			global::Module1.wl(Configuration.Instance.ThrottleManual);
		}
		public void SendFavoritesFoldersList()
		{
			global::Module1.wf();
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CheckWindowsLocalCredentialsAreValid()
		{
			return global::Module1.wc();
		}
		/// <summary>
		/// Same sequence as ApplyConfiguration without the final wn call.
		/// </summary>
		public void AcquireConfiguration()
		{
			this.SetBackupFolders();
			this.SetCredentials();
            global::Module1.wm(Configuration.Instance.MaxCrawlingFileSize);
            global::Module1.wl(Configuration.Instance.ThrottleManual);
		}
		public void ShowFileBrowser()
		{
			global::Module1.vz();
		}
		public void ShowSearchPage()
		{
			global::Module1.vy();
		}
		public void ShowInvitePage()
		{
			global::Module1.vx();
		}
		public void ShowMyAccountPage()
		{
			global::Module1.vw();
		}
		public void OnActiveStatusChanged()
		{
			// BeginInvoke throws while the control has no handle, so notifications raised before
			// creation or after destruction are dropped instead.
			if (this.uiControl.Created)
			{
				// Queues the call and returns without waiting for the UI thread.
				this.uiControl.BeginInvoke(this.OnActiveStatusChangedDelegate);
			}
		}
		public void OnFileExcludedFromBackup()
		{
			if (this.uiControl.Created)
			{
				this.uiControl.BeginInvoke(this.OnFileExcludedFromBackupDelegate);
			}
		}
		public void InvokeOnUITrialToPurchasedTransition()
		{
			if (this.uiControl.Created)
			{
				this.uiControl.BeginInvoke(this.OnUITrialToPurchasedTransition);
			}
		}
		public void OnAccountProblemNotify(UserAuthError authError)
		{
			if (this.uiControl.Created)
			{
                // authError is passed as the single argument to the OnAccountProblem delegate.
                this.uiControl.BeginInvoke(this.OnAccountProblem, authError);
			}
		}
		public void ForceRefreshOnlineUsage()
		{
            global::Module1.vs();
		}
		public static BramevioController Instance
		{
			get
			{
				if (null == BramevioController._instance)
				{
					BramevioController._instance = new BramevioController();
				}
				return BramevioController._instance;
			}
		}
		/// <summary>
		/// Caches the vr result in kj, with bit 0 of kk marking it as cached: with kk 0, the bit is
		/// set and vr runs once, and later calls just return kj.
		/// </summary>
		public int BuildNumber()
		{
            if ((global::Module1.kk & 1u) == 0u)
            {
                global::Module1.kk |= 1u;
                bool done = false;
                try
                {
                    global::Module1.kj = global::Module1.vr();
                    done = true;
                }
                finally
                {
                    // If vr throws, the bit is cleared so the next call tries again.
                    if(!done)
                        global::Module1.kk &= ~1u;
                }
            }
            return global::Module1.kj;
		}
		public unsafe BramevioController()
		{
			// Allocates 64 bytes and, when non-null, qv initialises them as the receiver bound to
			// this.
			LogReceiver* pointer = (LogReceiver*)global::Module1.@new(64uL);
			bool success = false;
			LogReceiver* receiver;
			try
			{
				if (pointer != null)
				{
					receiver = global::Module1.qv(pointer, this);
				}
				else
				{
					receiver = null;
				}
				success = true;
			}
			finally
			{
				// If qv throws, the memory is freed and the exception propagates before
				// logReceiver is assigned.
				if (!success)
				{
					global::Module1.delete((void*)pointer);
				}
			}
			this.logReceiver = receiver;
			// Runs only after the receiver has been stored.
			global::Module1.vp(true, 0L, 0L);
		}
		public void SetAsyncInvoke(Control control)
		{
			this.uiControl = control;
		}
		public void CreateDavShortcut()
		{
            global::Module1.vl();
		}
		/// <summary>
		/// Does nothing; InvokedOnStartup is ignored.
		/// </summary>
		public void AskRefreshBackup([MarshalAs(UnmanagedType.U1)] bool InvokedOnStartup)
		{
		}
		public void Suspend()
		{
            global::Module1.vk();
		}
		public void ShutdownService([MarshalAs(UnmanagedType.U1)] bool blockFurtherCommunicationAttemptsWithService)
		{
            // The blockFurtherCommunicationAttemptsWithService argument is ignored; vj always
            // receives false.
            global::Module1.vj(false);
		}
		public void ApplyConfiguration([MarshalAs(UnmanagedType.U1)] bool restartEngine)
		{
			this.SetBackupFolders();
			this.SetCredentials();
            global::Module1.wm(Configuration.Instance.MaxCrawlingFileSize);
            global::Module1.wl(Configuration.Instance.ThrottleManual);
			// Unlike DoApplyConfiguration, wn is always called, with the caller's restartEngine
			// value.
			global::Module1.wn(restartEngine);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool AssureServiceIsRunning()
		{
            // If vh succeeds at first, no prompt appears. Otherwise each true answer from the
            // prompt rechecks vh, for example false, then prompt true, then vh true returns true.
            // A false answer returns false.
            if (!global::Module1.vh())
			{
                while (true)
                {
                    if (!this.OnFailedConnectionToServicePrompt())
                    {
                        return false;
                    }
                    if (global::Module1.vh())
                    {
                        break;
                    }
                }
			}
			return true;
		}
		/// <summary>
		/// Behaves like ApplyConfiguration(true); InvokedOnStartup is unused.
		/// </summary>
		public void RestartEngine([MarshalAs(UnmanagedType.U1)] bool InvokedOnStartup)
		{
			this.SetBackupFolders();
			this.SetCredentials();
            global::Module1.wm(Configuration.Instance.MaxCrawlingFileSize);
            global::Module1.wl(Configuration.Instance.ThrottleManual);
			global::Module1.wn(true);
		}
		public void DoRestartBackup([MarshalAs(UnmanagedType.U1)] bool refreshOnly)
		{
			// A false result from vg shows a message box instead of throwing; ReInitializeBackup
			// and RestartBackup fix the argument to true and false.
			if (!global::Module1.vg(refreshOnly))
			{
				MessageBox.Show("Error communicating to Bramevio service");
			}
		}
		public void ReInitializeBackup()
		{
			if (!global::Module1.vg(true))
			{
				MessageBox.Show("Error communicating to Bramevio service");
			}
		}
		public void RestartBackup()
		{
			if (!global::Module1.vg(false))
			{
				MessageBox.Show("Error communicating to Bramevio service");
			}
		}
		public void ToggleActive()
		{
			global::Module1.vf();
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsActive()
		{
			return global::Module1.ve();
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsAborted()
		{
			// Always reports not aborted.
			return false;
		}
		public void BackupRestartingCycleBackup()
		{
		}
		/// <summary>
		/// Both accessors discard the handler, so subscribers are never called.
		/// </summary>
		public virtual event BramevioController.VoidDelegate OnBackupListUpdated
		{
			add
			{
			}
			remove
			{
			}
		}
		/// <summary>
		/// Fixed zero, like GetCurrentBytesPerSec.
		/// </summary>
		public long GetCurrentBytesPerSecIntraTransfer()
		{
			return 0L;
		}
		public long GetCurrentBytesPerSec()
		{
			return 0L;
		}
		public string GetServerResponseFor(string filename)
		{
			// Always null for any filename.
			return null;
		}
		public void CheckArchiveStatus(string path)
		{
		}
		public void Dispose()
		{
			// Runs the Dispose(bool) overload with true, then suppresses finalization.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
