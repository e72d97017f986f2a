/*
 * Keeps a newest-first list of backup cycles, with index 0 always the current one and at most 100
 * entries kept. It drives each cycle's status through Starting, Running and Stopping to Completed
 * or Aborted. When a cycle ends it snapshots the global statistics and failure report, then resets
 * those statistics. UpdateBackupStatus steps the status from the queue's state and asks the queue
 * manager for a new cycle once a finished one is old enough. The list is saved to and loaded from
 * a file in the user data folder, and OnBackupListUpdated is raised on changes.
 */
using System;
using System.Collections.Generic;
using MA.Model;
using MA.Utility;

namespace MA.Model
{
    public class BackupLog
    {
        private const int MaxNumCyclesToRemember = 100;
        private List<BackupCycle> backupCycles = new List<BackupCycle>();

        public delegate void VoidDelegate();
        public VoidDelegate OnBackupListUpdated;
        /// <summary>
        /// Set at construction, so no new cycle can start until the minimum interval has passed
        /// after startup.
        /// </summary>
        private DateTime dateLastBackupCycleStartAttempted = DateTime.Now;
        /// <summary>
        /// Minutes: 20 normally, 1 when fast debug uploading is on.
        /// </summary>
        private readonly int DontCycleMoreOftenThanMinutes = BuildConfiguration.DebuggingVeryFastUploading ? 1 : 20;

        public BackupLog()
        {
            // Ensures index 0 exists, because CurrentBackup and CurrentStatus read it directly.
            InsertCycle();
        }

        public List<BackupCycle> BackupCycles
        {
            get { return backupCycles; }
        }

        /// <summary>
        /// Removes from the tail, which holds the oldest cycles because new ones are inserted at
        /// index 0.
        /// </summary>
        private void PurgeOldBackups()
        {
            while (backupCycles.Count > MaxNumCyclesToRemember)
                backupCycles.RemoveAt(backupCycles.Count - 1);
        }

        private void InsertCycle()
        {
            backupCycles.Insert(0, new BackupCycle());
            // Sets Status directly, so no notification is sent here; callers notify.
            CurrentBackup.Status = BackupCycle.BackupRunningStatus.Starting;
        }

        private void AddNewCycle()
        {
            InsertCycle();
            PurgeOldBackups();
        }

        /// <summary>
        /// The statistics are cloned before ResetBackup; reversing the order would store
        /// already-reset values in the snapshot.
        /// </summary>
        private void CycleBackup(BackupCycle.BackupRunningStatus reason)
        {
            CurrentBackup.TimeCompleted = DateTime.Now;
            CurrentBackup.Status = reason;
            CurrentBackup.StatisticsAtCompletion = (BackupStatistics)Configuration.Instance.BackupStatistics.Clone();
            CurrentBackup.StatisticsAtCompletion.dateBackupStopped = DateTime.Now;
            CurrentBackup.RunningStatisticsAtCompletion = new BackupStatusStatisticsStatic(new BackupStatusStatistics());
            CurrentBackup.ReportedFailures = BackupQueueManager.Instance.GetFailuresReport();

            Configuration.Instance.BackupStatistics.ResetBackup();
            Notify();
        }

        public void BackupCompleted()
        {
            CycleBackup(BackupCycle.BackupRunningStatus.Completed);
            Notify();
        }
        
        public void BackupRestarting()
        {
            // A cycle that is already over is not closed again, so its completion snapshot is
            // kept.
            if (!BackupCycle.IsBackupStatusOver(CurrentStatus))
                CycleBackup(BackupCycle.BackupRunningStatus.Aborted);
            AddNewCycle();
            Notify();
        }

        /// <summary>
        /// Both conditions must hold: 20 minutes since the last attempt and 86400 seconds since the
        /// backup start. Example: a backup that began 25 hours ago with its last attempt 30 minutes
        /// ago returns true and records this attempt. The attempt time is updated only on true.
        /// </summary>
        private bool IsTimeForNewBackupCycle()
        {
            if ((DateTime.Now - dateLastBackupCycleStartAttempted).TotalMinutes < DontCycleMoreOftenThanMinutes)
                return false;

            double seconds = (DateTime.Now - Configuration.Instance.BackupStatistics.DateBackupStart).TotalSeconds;
            if (seconds >= (BuildConfiguration.DebuggingVeryFastUploading ? 30 : 86400))
            {
                dateLastBackupCycleStartAttempted = DateTime.Now;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes at most one step per call. Running with an empty queue becomes Stopping. Stopping
        /// either returns to Running, if the queue manager says the backup is not really complete,
        /// or reports completion. A finished cycle may trigger a new one.
        /// </summary>
        public void UpdateBackupStatus()
        {
            if (CurrentStatus == BackupCycle.BackupRunningStatus.Running && BackupQueueManager.Instance.IsBackupQueueEmpty())
            {
                OnQueueEmpty();
                return;
            }
            if (CurrentStatus == BackupCycle.BackupRunningStatus.Stopping)
            {
                if (!BackupQueueManager.Instance.IsBackupReallyComplete())
                {
                    CurrentStatus = BackupCycle.BackupRunningStatus.Running;
                    return;
                }
                ResultLog.Instance.OnBackupComplete(); //This is more of a "Notify()"
                return;
            }
            if (BackupCycle.IsBackupStatusOver(CurrentStatus))
            {
                if (IsTimeForNewBackupCycle())
                    BackupQueueManager.Instance.StartNewBackupCycle();
            }
        }

        /// <summary>
        /// Leaves a Starting cycle alone so that BackupBegun can still record TimeBegun.
        /// </summary>
        public void SetStatusRunning()
        {
            if (CurrentStatus != BackupCycle.BackupRunningStatus.Starting)
                CurrentStatus = BackupCycle.BackupRunningStatus.Running;
        }

        private void Notify()
        {
            if (OnBackupListUpdated != null)
                OnBackupListUpdated();
        }

        /// <summary>
        /// Every assignment to CurrentStatus goes through here and notifies listeners.
        /// </summary>
        private void SetStatus(BackupCycle.BackupRunningStatus status)
        {
            CurrentBackup.Status = status;
            Notify();
        }

        public void ResumeCompletedBackup()
        {
            // Resets the completion time to the default DateTime so the cycle no longer looks
            // finished.
            CurrentBackup.TimeCompleted = new DateTime();
            CurrentStatus = BackupCycle.BackupRunningStatus.Running;
        }

        /// <summary>
        /// Starting becomes Running with its begin time stamped; a Completed or Aborted cycle is
        /// resumed in place rather than replaced; Running and Stopping are left as they are.
        /// </summary>
        public void BackupBegun()
        {
            if (CurrentStatus == BackupCycle.BackupRunningStatus.Starting)
            {
                CurrentStatus = BackupCycle.BackupRunningStatus.Running;
                CurrentBackup.TimeBegun = DateTime.Now;
                Notify();
            }
            else if (BackupCycle.IsBackupStatusOver(CurrentStatus))
            {
                ResumeCompletedBackup();
                Notify();
            }
        }

        public void BackupRunning()
        {
            BackupBegun();
        }

        public BackupCycle CurrentBackup
        {
            get { return backupCycles[0]; }
        }

        public BackupCycle.BackupRunningStatus CurrentStatus
        {
            get { return backupCycles[0].Status; }
            set { SetStatus(value); }
        }

        private string GetFilename()
        {
            return Configuration.UserDataFolder + Paths.DirectorySeparator + "backupResultsLog.dat";
        }

        public void Serialize()
        {
            Serializer<List<BackupCycle>>.Serialize(backupCycles, GetFilename());
        }

        public void DeSerialize()
        {
            // A null result leaves the in-memory list in place.
            List<BackupCycle> savedBackupLog = Serializer<List<BackupCycle>>.DeSerialize(GetFilename());
            if (savedBackupLog != null)
                backupCycles = savedBackupLog;
        }

        /// <summary>
        /// Only Running moves to Stopping; UpdateBackupStatus later confirms completion or reverts.
        /// </summary>
        public void OnQueueEmpty()
        {
            if (CurrentStatus == BackupCycle.BackupRunningStatus.Running)
                CurrentStatus = BackupCycle.BackupRunningStatus.Stopping;
        }
    }
}
