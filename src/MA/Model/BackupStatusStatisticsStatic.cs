/*
 * Takes a snapshot of backup progress statistics, copied from a live BackupStatusStatistics at
 * construction and exposed through the read-only getters of IBackupStatusStatistics. Because it is
 * serializable and holds only plain fields, it can be kept, for example in
 * BackupCycle.RunningStatisticsAtCompletion, and it stays the same when the live source changes
 * afterwards.
 */
using System;
using MA.Utility;

namespace MA.Model {
    [Serializable]
    class BackupStatusStatisticsStatic : IBackupStatusStatistics {
        public long numFilesBackedUp;
        public long numFilesEverBackedUp;
        public long numFiles;
        public double currentBytesPerSecIntraTransfer;
        public double currentBytesPerSec;
        /// <summary>
        /// Copied as text that is already formatted; the snapshot does not recompute it from the
        /// byte counts or rates.
        /// </summary>
        public string timeToFinishString;
        public string[] backupFolders;
        public string[] excludeFolders;
        public long bytesBackedUp;

        public long bytesToBackup;


        public BackupStatusStatisticsStatic(BackupStatusStatistics source) {
            numFilesBackedUp = source.NumFilesBackedUp;
            numFilesEverBackedUp = source.NumFilesEverBackedUp;
            numFiles = source.NumFiles;
            currentBytesPerSecIntraTransfer = source.CurrentBytesPerSecIntraTransfer;
            currentBytesPerSec = source.CurrentBytesPerSec;
            timeToFinishString = source.TimeToFinishString;
            // The folder arrays are cloned so later changes to the source's arrays do not alter
            // this snapshot; the clone is shallow, but the elements are immutable strings.
            backupFolders = (string[]) source.BackupFolders.Clone();
            excludeFolders = (string[]) source.ExcludeFolders.Clone();
            bytesToBackup = source.BytesToBackup;
            bytesBackedUp = source.BytesBackedUp;
        }

        /// <summary>
        /// Returns the stored array itself rather than a copy, so a caller that writes into it
        /// changes the snapshot.
        /// </summary>
        public string[] BackupFolders {
            get { return backupFolders; }
        }

        public string[] ExcludeFolders {
            get { return excludeFolders; }
        }

        public long NumFilesBackedUp {
            get { return numFilesBackedUp; }
        }

        public long NumFilesEverBackedUp {
            get { return numFilesEverBackedUp;}
        }

        public long NumFiles {
            get { return numFiles;}
        }

        public long BytesToBackup {
            get { return bytesToBackup; }
        }

        public long BytesBackedUp {
            get { return bytesBackedUp; }
        }

        public double CurrentBytesPerSecIntraTransfer {
            get { return currentBytesPerSecIntraTransfer; }
        }

        public double CurrentBytesPerSec {
            get { return currentBytesPerSec; }
        }

        public string TimeToFinishString {
            get { return timeToFinishString; }
        }
    }



}
