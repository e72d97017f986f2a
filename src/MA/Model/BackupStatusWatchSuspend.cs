/*
 * Holds off the backup status watch while an instance lives: construction atomically raises
 * BackupQueueManager's BackupStatusWatchSuspendRef and Dispose lowers it, so nested using blocks
 * add up.
 */
using System;
using System.Threading;
using MA.Model.Network;
using MA.Utility;

namespace MA.Model
{
    #region BackupStatusWatchSuspend


    class BackupStatusWatchSuspend : IDisposable
    {
        public BackupStatusWatchSuspend()
        {
            Interlocked.Increment( ref BackupQueueManager.Instance.BackupStatusWatchSuspendRef );
        }


        public void Dispose()
        {
            Interlocked.Decrement( ref BackupQueueManager.Instance.BackupStatusWatchSuspendRef );
        }
    }


    #endregion


}
