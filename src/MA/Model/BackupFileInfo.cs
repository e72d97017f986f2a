using System;

namespace MA.Model
{
    /// <summary>
    /// One file of the backup queue: where it is, how it scores and how its last uploads went.
    /// </summary>
    [Serializable]
    public class BackupFileInfo
    {
        public string path;
        public double score;
        public long size;
        public DateTime lastBackup;
        public DateTime lastModified;
        public DateTime timeOfLastFailure;
        public ResultCode lastResultCode;
        public bool ExcludeFromBackup;
        public bool ForceInclusion;
        public bool Prefetched;
        /// <summary>
        /// The two counters have no setters: only SetResult, ResetErrors and the copy constructor
        /// change them.
        /// </summary>
        private int numOfFailures;
        private int numOfBackups;

        public BackupFileInfo()
        {
        }

        /// <summary>
        /// Field-by-field copy; a field added to the class must be added here too, or copies
        /// silently lose it.
        /// </summary>
        public BackupFileInfo(BackupFileInfo source)
        {
            path = source.path;
            score = source.score;
            size = source.size;
            lastBackup = source.lastBackup;
            lastModified = source.lastModified;
            timeOfLastFailure = source.timeOfLastFailure;
            lastResultCode = source.lastResultCode;
            ExcludeFromBackup = source.ExcludeFromBackup;
            ForceInclusion = source.ForceInclusion;
            Prefetched = source.Prefetched;
            numOfFailures = source.numOfFailures;
            numOfBackups = source.numOfBackups;
        }

        public int NumOfFailures
        {
            get { return numOfFailures; }
        }

        public int NumOfBackups
        {
            get { return numOfBackups; }
        }

        /// <summary>
        /// An unset lastBackup keeps DateTime's default value, which is what marks a file as never
        /// backed up.
        /// </summary>
        public bool WasEverBackedUp()
        {
            return lastBackup != new DateTime();
        }

        /// <summary>
        /// Clears the failure state only; numOfBackups and lastBackup are left as they are.
        /// </summary>
        public void ResetErrors()
        {
            numOfFailures = 0;
            timeOfLastFailure = new DateTime();
            lastResultCode = ResultCode.Success;
        }

        /// <summary>
        /// An error counts one more failure and stamps its time; anything else counts one more
        /// backup and clears the failures.
        /// </summary>
        public void SetResult(ResultCode resultCode)
        {
            lastResultCode = resultCode;
            if (EventLogResultCode.IsResultCodeError(resultCode))
            {
                numOfFailures++;
                // Local time, as DateTime.Now gives it.
                timeOfLastFailure = DateTime.Now;
            }
            else
            {
                numOfFailures = 0;
                numOfBackups++;
            }
        }
    }
}
