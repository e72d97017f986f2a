/*
 * Tracks one backup running state. On construction it subscribes to completion, suspension and
 * network-down events from the result log and to upload progress from the application, mapping
 * each event to one state. OnStateChanged fires only when the state actually changes, so repeated
 * progress events raise it once.
 */
using MA.Utility;

namespace MA.Model {
    class BackupRunningStateManager {
        public BackupRunningState BackupState;
        public VoidDelegate OnStateChanged;
        public delegate void VoidDelegate();

        public BackupRunningStateManager() {
            ResultLog.Instance.OnBackupComplete += new ResultLog.VoidDelegate(Instance_OnBackupComplete);
            ResultLog.Instance.OnBackupSuspended += new ResultLog.VoidDelegate(Instance_OnBackupSuspended);
            ResultLog.Instance.OnNetworkDown += new ResultLog.VoidDelegate(Instance_OnNetworkDown);
            BramevioApplication.Instance.OnUploadProgress += new BramevioApplication.VoidDelegate(FileDispatcher_OnUploadProgress);
        }

        void FileDispatcher_OnUploadProgress() {
            SetState(BackupRunningState.Active);
        }

        /// <summary>
        /// Setting the current state again does nothing, so listeners see only transitions; when
        /// OnStateChanged is null, the state is updated without notifying anyone.
        /// </summary>
        void SetState(BackupRunningState state) {
            if (this.BackupState == state)
                return;
            this.BackupState = state;
            if (this.OnStateChanged != null)
                this.OnStateChanged();
        }

        void Instance_OnNetworkDown() {
            SetState(BackupRunningState.ConnectionProblems);
        }

        void Instance_OnBackupComplete() {
            SetState(BackupRunningState.Complete);
        }


        void Instance_OnBackupSuspended() {
            SetState(BackupRunningState.Suspended);
        }
    }
}
