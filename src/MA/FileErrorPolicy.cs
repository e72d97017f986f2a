/*
 * Decides what happens after a file fails to back up: it maps a result code to an ErrorLevel,
 * scales the file's score in the backup queue, drops missing files, or asks the caller to pause
 * through the ref msWantSleep argument. CheckFileLastIOError gates files that failed under five
 * seconds ago. It counts consecutive refusals in consecutiveIOErrors, and after more than 100 in a
 * row each further refusal also sleeps. ProcessBackupError escalates the level to system_error for
 * UNC paths or for files past the configured failure count, except for blocked and not-found
 * results. lastServerError carries the time of the previous server error between calls.
 */
using System;
using MA.Model;
using MA.Utility;

namespace MA
{
    class FileErrorPolicy
    {
        /// <summary>
        /// Bytes: 200 * 1024 = 204800. Files larger than this have their score cut harder on
        /// network errors.
        /// </summary>
        private const long BigFileThreshold = 200 * 1024;
        private const int OnNetworkProblemSleep = 5000;
        private const int SleepOnFileNotFound = 100;
        /// <summary>
        /// Seconds. A file whose last failure is newer than this is not retried yet.
        /// </summary>
        private const int MinTimeFromLastIOErrorToWait = 5;
        /// <summary>
        /// Count of consecutive too-soon refusals; the refusal after this many, and each one after
        /// it, also sleeps.
        /// </summary>
        private const int ConsecutiveErrorsAfterWhichSleep = 100;
        private int consecutiveIOErrors = 0;

        public FileErrorPolicy()
        {
        }
        
        /// <summary>
        /// Scales the file's queue score by 0.9, the same factor UnknownError uses.
        /// </summary>
        private void DecreaseFilePriority(BackupFileInfo fileInfo)
        {
            BackupQueueManager.Instance.MultiplyScore(fileInfo.path, 0.9);
        }

        /// <summary>
        /// Two seconds: a server error arriving within this gap of the previous one is treated as a
        /// network problem.
        /// </summary>
        private TimeSpan TimeSpanBelowWhichConsiderNetworkProblem = new TimeSpan(0,0,2);
        /// <summary>
        /// Ten seconds normally, 100 ms when fast debug uploading is on.
        /// </summary>
        private int TimeToWaitOnIOErrorMs = BuildConfiguration.DebuggingVeryFastUploading ? 100 : 10 * 1000;

        /// <summary>
        /// Example: a file that failed 3 seconds ago has its score cut and the counter incremented,
        /// and false is returned; from the 101st consecutive refusal on, each one also sleeps
        /// first. Any check that passes resets the counter, so only an unbroken run of refusals
        /// leads to sleeping.
        /// </summary>
        public bool CheckFileLastIOError(BackupFileInfo fileInfo, AbortableSleep sleeper)
        {
            TimeSpan sinceFailure = (DateTime.Now - fileInfo.timeOfLastFailure);
            if (sinceFailure.TotalSeconds < MinTimeFromLastIOErrorToWait)
            {
                DecreaseFilePriority(fileInfo);      
                if (++consecutiveIOErrors > ConsecutiveErrorsAfterWhichSleep)
                    sleeper.Sleep(TimeToWaitOnIOErrorMs);
                return false;
            }
            consecutiveIOErrors = 0;
            return true;
        }

        /// <summary>
        /// Starts at the default DateTime (year 1), so the first server error can never look like a
        /// quick repeat.
        /// </summary>
        private DateTime lastServerError = new DateTime();
        /// <summary>
        /// Example: a 300 KB file gets 0.9 * 0.6 = 0.54, and a 100 KB file gets 0.9.
        /// </summary>
        void OnNetError(BackupFileInfo fileInfo)
        {
            double amountToDecrease = 0.9;
            if (fileInfo.size > BigFileThreshold)
                amountToDecrease *= 0.6;
            BackupQueueManager.Instance.MultiplyScore(
                fileInfo.path, 
                amountToDecrease); //briefly delay uploading this file
        }

        /// <summary>
        /// Overwrites msWantSleep with 5000 only when this error follows the previous one within
        /// two seconds; otherwise the caller's value stays. The timestamp is updated either way, so
        /// a steady run of errors keeps asking for the sleep.
        /// </summary>
        private void ServerError(BackupFileInfo fileInfo, ref int msWantSleep)
        {
            TimeSpan sinceError = DateTime.Now - lastServerError;
            if (sinceError < TimeSpanBelowWhichConsiderNetworkProblem)
                msWantSleep = OnNetworkProblemSleep;
            lastServerError = DateTime.Now;
            // A null fileInfo means only the sleep timing is affected and no score changes.
            if (fileInfo != null)
                OnNetError(fileInfo);
        }
        
        private void FileIOError(BackupFileInfo fileInfo)
        {
            // When the next attempt will go through a shadow copy, the queue entry is refreshed
            // instead of demoted.
            if (ShadowCopy.Instance.NextAttemptWithShadowCopy(fileInfo))
                BackupQueueManager.Instance.Update(fileInfo);
            else
                DecreaseFilePriority(fileInfo);
        }
       
        private void TransferError(BackupFileInfo fileInfo)
        {
            OnNetError(fileInfo);
        }

        private void UnknownError(BackupFileInfo fileInfo)
        {
            BackupQueueManager.Instance.MultiplyScore(fileInfo.path, 0.9);
        }

        /// <summary>
        /// UNC paths get no retry allowance, so any failure on them is escalated.
        /// </summary>
        private bool TryOnlyOnce(BackupFileInfo fileInfo)
        {
            return (FileSystemUtils.IsPathUNC(fileInfo.path));
        }

        public ErrorLevel ProcessBackupError(BackupFileInfo fileInfo, ResultCode resultCode, ref int msWantSleep, bool skippedDecreasePriority)
        {
            bool logAsError = false;
            // Strictly greater, so with a configured limit of 3 escalation starts at the fourth
            // failure.
            if (TryOnlyOnce(fileInfo) || fileInfo.NumOfFailures > Configuration.NumOfFailedAttemptsBeforeDeclareFailure)
                logAsError = true;
            
            // Failed is kept for network, transfer, eNop and unknown results; only ErrFileIO
            // yields Retry.
            ErrorLevel err = ErrorLevel.Failed;
            switch (resultCode)
            {
                case ResultCode.ErrBlocked:
                    // The score is cut here only when the caller did not already do it.
                    if (skippedDecreasePriority)
                        DecreaseFilePriority(fileInfo);
                    // if its blocked then there's sharing collision with another machine
                    // we will attempt file uploading again very soon (because of its lowered score)
                    logAsError = false;
                    err = ErrorLevel.Success;
                    break;
                case ResultCode.ErrPathNotFound:
                    Logger.Instance.log("File not found, deleting from queue: " + fileInfo.path);
                    BackupQueueManager.Instance.Remove(fileInfo.path);
                    logAsError = false;
                    err = ErrorLevel.Success;
                    // Short pause before the next file after a removal.
                    msWantSleep = SleepOnFileNotFound;
                    break;
                case ResultCode.ErrNetUnavailable:
                case ResultCode.ErrNetUploadRejectDisconnect:
                case ResultCode.ErrNetUploadReject_FileNoAuthorUploadError:
                case ResultCode.ErrNetUploadRejectTransientError:
                case ResultCode.ErrNetUploadRejectUploadServerException:
                    // Passing null keeps these network failures from touching the file's score.
                    ServerError(null, ref msWantSleep);
                    break;
                case ResultCode.ErrNetUploadRejectFileChanged: // not really a server error, but on not existent file revision
                    ServerError(fileInfo, ref msWantSleep);
                    break;
                case ResultCode.ErrFileIO:
                    err = ErrorLevel.Retry;
                    FileIOError(fileInfo);
                    break;
                case ResultCode.ErrNetTransfer:
                    TransferError(fileInfo);
                    break;
                case ResultCode.eNop: // this occurs if the file has alreay been sent becaues it ws the previous file. Not the same as success.
                    break;
                default:
                    UnknownError(fileInfo);
                    break;
            }
            // Escalation overrides every level, including Retry.
            if (logAsError)
                err = ErrorLevel.system_error;
            return err;
        }
    }
}
