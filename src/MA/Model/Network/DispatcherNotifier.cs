/*
 * Turns a file dispatcher's per-file events into log entries and progress notifications. PostLog
 * either writes a transferring entry at once or, while Prefetching is set, holds the file as a
 * pending entry. PrefetchMarked discards that entry. Every result and progress call first flushes
 * any pending entry through PostPrefetch, so it is posted ahead of that call's progress.
 * NotifySendResult turns an error level into a signed progress value, and UploadProgress passes
 * byte counts to the shared bandwidth manager before raising OnUploadProgress.
 */
using MA.Model;
using MA.Utility;

namespace MA.Model.Network
{
    internal class DispatcherNotifier
    {
        public BandwidthCalculatorManager bandwidthManager;
        public event FileDispatcherBase.OnTransferProgressDelegate OnUploadProgress;
        public bool Prefetching = false;

        /// <summary>
        /// Keeps the text after the last slash or backslash: "C:\dir/a.txt" becomes "C:#dir#a.txt",
        /// splits into C:, dir and a.txt, and yields "a.txt"; a path ending in a separator yields
        /// an empty string.
        /// </summary>
        private string PathToFileName(string path)
        {
            path = path.Replace('/', '#');
            path = path.Replace('\\', '#');
            string[] parts = path.Split('#');
            return parts[parts.Length - 1];
        }

        /// <summary>
        /// Pending log entry while prefetching; PostLog sets it and PostPrefetch takes it, both
        /// under lock(this).
        /// </summary>
        private BackupFileInfo fileInfoPrefetch = null;

        public void PostLog(BackupFileInfo fileInfo)
        {
            if (Prefetching)
            {
                lock (this)
                    fileInfoPrefetch = fileInfo;
                return;
            }
            DoPostLog(fileInfo);
        }
        public void PrefetchMarked()
        {
            fileInfoPrefetch = null;
        }
        private void DoPostLog(BackupFileInfo fileInfo)
        {
            EventLog log = new EventLog();

            log.filenameNoPath = PathToFileName(fileInfo.path);
            log.filename = fileInfo.path;
            log.size = fileInfo.size;
            log.statusDescriptionString = UI.ResourceText.Transferring + "...";
            log.errorLevel = ErrorLevel.Green;

            Logger.Instance.log("Transferring " + log.filename + " size=" + log.size);

            ResultLog.Instance.OnLogPosted(log);
        }

        public void PostResult(string path, ResultCode resultCode, ErrorLevel errorLevel)
        {
            PostPrefetch();
            NotifySendResult(path, errorLevel);
            ResultLog.Instance.OnLogUpdateStatus(path, resultCode, errorLevel);
        }

        /// <summary>
        /// Takes and clears the pending entry inside the lock and logs it outside, so a held entry
        /// is posted at most once.
        /// </summary>
        private void PostPrefetch()
        {
            BackupFileInfo fileInfo = null;
            lock (this)
            {
                if (fileInfoPrefetch != null)
                {
                    fileInfo = fileInfoPrefetch;
                    fileInfoPrefetch = null;
                }
            }

            if (fileInfo != null)
                DoPostLog(fileInfo);
        }

        public void NotifySendProgress(string path, float progress, int bytesTransferred, bool actualTransferOrAlreadyHaveit)
        {
            PostPrefetch();
            UploadProgress(path, progress, bytesTransferred, actualTransferOrAlreadyHaveit);
        }

        public void NotifySendResult(string path, ErrorLevel errorLevel)
        {
            PostPrefetch();
            float progress = 0.0f;
            if (errorLevel == ErrorLevel.Yellow)
            {
                // No internet, not allowed, abortable
                progress = -1;
            }
            else if (errorLevel == ErrorLevel.Red)
            {
                // No space on server
                // No space on local
                progress = -2;
            }
            else if (errorLevel == ErrorLevel.Purple)
            {
                // Ignorable error
                progress = -3;
            }
            else if (errorLevel == ErrorLevel.Green)
            {
                // progress has reached 100% or everything is ok
                progress = 1;
            }

            // Levels other than the four above leave progress at 0; passing -1 bytes and false
            // makes UploadProgress book the call under InterTransfer.
            NotifySendProgress(path, progress, -1, false);
        }
        private void UploadProgress(string path, float progress, int bytesTransferred, bool actualTransferOrAlreadyHaveit)
        {
            PostPrefetch();
            // Bandwidth is recorded only when OnUploadProgress has a subscriber; with none, the
            // call does nothing beyond flushing the pending entry.
            if (OnUploadProgress != null)
            {
                bandwidthManager.TransferredBytes(actualTransferOrAlreadyHaveit ? BandwidthCalculatorManager.BandwidthType.IntraTransfer : BandwidthCalculatorManager.BandwidthType.InterTransfer, bytesTransferred);
                BramevioApplication.Instance.OnUploadProgress();
                OnUploadProgress(path, progress, bandwidthManager.KbPerSecString);
            }
        }
    }
}
