/*
 * Provides one shared, eagerly created instance whose public delegate fields other code assigns to
 * receive log entries, messages, status updates and backup-state notices. The fields are plain
 * delegates rather than events, so any holder can overwrite or invoke them, and an unassigned one
 * is null.
 */
using MA.Model;
using MA.Utility;

namespace MA.Utility
{
    class ResultLog
    {
        /// <summary>
        /// Private so that the static instance stays the only one.
        /// </summary>
        private ResultLog() { }
        static ResultLog instance = new ResultLog();

        public static ResultLog Instance
        {
            get { return instance; }
        }

        public delegate void VoidDelegate();
        public delegate void LogPathMessage(string path, string message);
        public delegate void LogGenericMessage(string message);
        public delegate void LogPostDelegate(MA.Model.EventLog logEvent);
        public delegate void LogUpdateStatus(string path, ResultCode resultCode, ErrorLevel resultLevel);

        public delegate void LogPostModifyDelegate(string status);
        public delegate void LogPostError(ResultCode resultCode, ErrorLevel resultLevel);


        public LogPostDelegate OnLogPosted;
        public LogGenericMessage OnMessagePosted;
        public LogPathMessage OnPathMessagePosted;
        public LogUpdateStatus OnLogUpdateStatus;

        public VoidDelegate OnBackupComplete;
        public VoidDelegate OnBackupSuspended;
        public VoidDelegate OnNetworkDown;
    }
}
