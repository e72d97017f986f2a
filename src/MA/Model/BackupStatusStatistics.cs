/*
 * Exposes backup progress and configuration figures as read-only properties, each computed on
 * every read by delegating to shared singletons: the backup queue manager for file counts, byte
 * totals and time to finish, the controller's file dispatcher for transfer rates, and the
 * configuration and selection policy for folder lists. Nothing is stored here, so repeated reads
 * can return different values as the backup proceeds.
 */
namespace MA.Model
{
    /// <summary>
    /// Class for calculating statistic info about what is backed up, when it was last done etc.
    /// </summary>
    class BackupStatusStatistics : IBackupStatusStatistics
    {
        public long NumFilesBackedUp
        {
            get { return BackupQueueManager.Instance.NumBackedupFiles; }
        }

        public long NumFilesEverBackedUp
        {
            get { return BackupQueueManager.Instance.NumFilesEverBackedUp; }
        }

        public long BytesToBackup
        {
            get { return BackupQueueManager.Instance.GetTotalSizeToBackup(); }
        }

        public long BytesBackedUp
        {
            get { return BackupQueueManager.Instance.GetTotalSizeBackedUp(); }
        }

        public long NumFiles
        {
            get { return BackupQueueManager.Instance.NumFiles; }
        }

        public double CurrentBytesPerSecIntraTransfer
        {
            get { return BramevioController.Instance.FileDispatcher.CurrentBytesPerSecIntraTransfer; }
        }

        public double CurrentBytesPerSec
        {
            get { return BramevioController.Instance.FileDispatcher.CurrentBytesPerSec; }
        }

        public string TimeToFinishString
        {
            get { return BackupQueueManager.Instance.GetTimeToFinish(); }
        }

        /// <summary>
        /// Converted with ToArray on each read, so callers receive an array rather than the
        /// underlying collection.
        /// </summary>
        public string [] BackupFolders
        {
            get { return Configuration.Instance.FoldersToBackup.ToArray(); }
        }

        public string[] ExcludeFolders
        {
            get { return FilesToBackupSelectionPolicy.ExcludeFolders_Working.ToArray(); }
        }
    }
}
