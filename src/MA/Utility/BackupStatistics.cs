/*
 * Keeps backup progress counters and timestamps, which can be copied through ClonableObject.
 * Session figures are relative to a snapshot: ResetSession stores the current
 * failed-plus-successful total, and NumFilesSinceBeginningOfSession subtracts it. ResetBackup
 * takes that snapshot, then zeros every counter, the snapshot included. The two date properties
 * read from the controller's current backup log rather than from fields.
 */
using System;

namespace MA.Utility
{
    /// <summary>
    /// These statistics do not affect backup logic
    /// </summary>
    [Serializable]
    public class BackupStatistics : ClonableObject
    {
        public DateTime dateBackupSessionStart;
        public DateTime dateBackupStopped;

        /// <summary>
        /// A default DateTime equals DateTime.MinValue, the value that means not set.
        /// </summary>
        public DateTime dateCrawlingLastFinished = new DateTime();
        public DateTime dateCrawlingLastStarted = new DateTime();
        public long numSegmentsPhysicallySent;
        public long numSegmentsAlreadyHaveit;
        public long numFilesAlreadyHaveit;
        public long numFilesActuallyTransferred;
        public long numFilesFailed;
        public long numFilesSuccess;

        public long numSegmentsFailed;
        public long numFilesTransferredAtBeginningOfSession;

        public long NumFilesSinceBeginningOfSession
        {
            // For example, 3 failed + 47 succeeded - 20 at session start gives 30.
            get { return this.numFilesFailed + this.numFilesSuccess - numFilesTransferredAtBeginningOfSession; }
        }

        public double SessionFilesPerSecond
        {
            get
            {
                DateTime dtStopped;
                // A stop time still at MinValue means the session is running, so the rate is
                // measured up to now.
                if (dateBackupStopped > DateTime.MinValue)
                {
                    dtStopped = dateBackupStopped;

                }
                else
                {
                    dtStopped = DateTime.Now;
                }

                TimeSpan ts = new TimeSpan(dtStopped.Ticks - dateBackupSessionStart.Ticks);
                double totalSeconds = ts.TotalSeconds;
                // This is double division, so zero elapsed seconds yields infinity or NaN rather
                // than an exception.
                return NumFilesSinceBeginningOfSession / totalSeconds;
            }
        }

        public void ResetSession()
        {
            this.dateBackupSessionStart = DateTime.Now;
            numFilesTransferredAtBeginningOfSession = this.numFilesFailed + this.numFilesSuccess;
        }

        public void ResetBackup()
        {
            this.ResetSession();
            this.numFilesFailed = 0;
            this.numFilesSuccess = 0;
            this.numFilesActuallyTransferred = 0;
            this.numFilesAlreadyHaveit = 0;
            // Zeroed after ResetSession so that the session count starts from the new zero totals
            // instead of the old snapshot.
            this.numFilesTransferredAtBeginningOfSession = 0;
            this.numSegmentsAlreadyHaveit = 0;
            this.numSegmentsPhysicallySent = 0;
            this.numSegmentsFailed = 0;
        }

        public DateTime DateLastBackupComplete
        {
            get { return BramevioController.Instance.BackupLog.CurrentBackup.TimeCompleted; }
        }

        public DateTime DateBackupStart
        {
            get { return BramevioController.Instance.BackupLog.CurrentBackup.TimeBegun; }

        }
    }
}
