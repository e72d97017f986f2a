using MA.Utility;
using System.Collections.Concurrent;

namespace MA.Model
{
    /// <summary>
    /// Members have no explicit values, so their order sets their numbers.
    /// </summary>
    enum BackupRunningState
    {
        /// <summary>
        /// there are jobs that are being processed
        /// </summary>
        Active,
        /// <summary>
        /// the user suspended the jobs
        /// </summary>
        Suspended,
        ConnectionProblems,
        /// <summary>
        /// there is nothing to do
        /// </summary>
        Complete,
    }

}
