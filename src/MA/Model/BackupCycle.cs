/*
 * Holds the record of one backup run: when it began and ended, the statistics captured at its end,
 * the failures it reported, and its running status. Two static helpers turn a status into display
 * text by its enum position and tell whether a status is final.
 */
using System;
using System.Collections.Generic;
using MA.Utility;

namespace MA.Model {
    [Serializable]
    public class BackupCycle {
        public enum BackupRunningStatus {
            Starting, Running, Stopping, Completed, Aborted
        }

        public static string GetStatusText(BackupRunningStatus status) {
            string[] textStrings = new string[] {
                MA.UI.ResourceText.Starting,
                MA.UI.ResourceText.Running,
                MA.UI.ResourceText.Suspending,
                MA.UI.ResourceText.Completed,
                MA.UI.ResourceText.Aborted
            };
            // The array order must match the enum's declaration order, because the status's
            // integer value indexes it; Stopping maps to the Suspending text.
            return textStrings[(int) status];
        }

        private DateTime timeBegun;
        public DateTime TimeCompleted;
        public BackupStatistics StatisticsAtCompletion;
        public IBackupStatusStatistics RunningStatisticsAtCompletion;
        public List<BackupStatus> ReportedFailures;
        public BackupRunningStatus Status;

        public DateTime TimeBegun {
            get { return timeBegun; }
            set { timeBegun = value; }
        }

        

        #region Helpers

        /// <summary>
        /// Only Completed and Aborted count as over; Starting, Running and Stopping do not.
        /// </summary>
        public static bool IsBackupStatusOver( BackupRunningStatus status ) {
            return ( status == BackupRunningStatus.Completed || status == BackupRunningStatus.Aborted);
        }

        #endregion Helpers
    }
}
