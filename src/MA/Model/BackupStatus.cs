/*
 * Holds a serializable record of one file's backup result for display. FromFileInfo copies the
 * path, last failure time, result code, size and failure count from a BackupFileInfo, and
 * ResultCodeText turns the code and the count into text through EventLog.
 */
using System;
using MA.Utility;
using System.Windows.Forms;
using MA.Model.Network;

namespace MA.Model
{
    [Serializable]
    public class BackupStatus
    {
        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }


        private DateTime lastFailedAttempt;
        public DateTime LastFailedAttempt
        {
            get { return lastFailedAttempt; }
            set { lastFailedAttempt = value; }
        }

        public string ResultCodeText
        {
            // The text depends on both the stored result code and the failure count, so both must
            // be set, as FromFileInfo does, before this is read.
            get { return EventLog.GetResultCodeString(ResultCode, this.numOfFailures); }
        }

        /// <summary>
        /// Set directly by FromFileInfo; FileSize exposes it read-only.
        /// </summary>
        public long size = 0;

        public long FileSize
        {
            get { return this.size; }
        }

        public static BackupStatus FromFileInfo(BackupFileInfo info)
        {
            return new BackupStatus()
                {
                    FileName = info.path,
                    LastFailedAttempt = info.timeOfLastFailure,
                    ResultCode = info.lastResultCode,
                    size = info.size,
                    numOfFailures = info.NumOfFailures,
                };
        }

        /// <summary>
        /// Private, so only FromFileInfo sets it; otherwise it keeps the enum's default value.
        /// </summary>
        private ResultCode ResultCode;

        private int numOfFailures;

        public int NumberOfFailures
        {
            get { return numOfFailures ; }
            set { numOfFailures =  value; }
        }
    }
}
