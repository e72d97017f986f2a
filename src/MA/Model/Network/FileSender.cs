using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using MA.Utility;

namespace MA.Model.Network
{
    /// <summary>
    /// Sends one file to the service. It first asks whether the service already has the file (by
    /// its path and MemoID); if not, it posts the file in segments, in order, as URL-safe Base64.
    /// Each reply carries resp (0 go on, 1 done or already there, 2 refused with err and reason),
    /// and may carry segsize and delay (milliseconds to wait before the next post). A refusal of
    /// the account has the program find out what is wrong with it and report it.
    /// </summary>
    class FileSender : WebserviceRequestPoster
    {
        public delegate void NotifySendResultDelegate(string path, ErrorLevel errorLevel);

        private const long DefaultSegmentSize = 256 * 1024;
        /// <summary>
        /// Pause after each post, by the speed set in the main window (index 0 slowest to 5
        /// fastest).
        /// </summary>
        private static readonly int[] ThrottleDelayMs = new int[] { 3000, 1500, 700, 300, 100, 0 };
        private const int ThrottleAutomaticLevel = 3;
        private const int IdleSecondsForFullSpeed = 60;

        public bool OnlyDoYouHaveIt;
        public event NotifySendResultDelegate NotifySendResult;
        public event NotifySendProgressDelegate NotifySendProgress;

        private Dictionary<ServerResponseParameter, string> response = new Dictionary<ServerResponseParameter, string>();
        private long segmentSize = DefaultSegmentSize;
        private int serverDelayMs = 0;
        private bool posted = false;
        private bool postFailed = false;

        public FileSender()
        {
            transferProgress.DoNotifySendProgress = delegate(string path, float progress, int bytesTransferred, bool actualTransferOrAlreadyHaveit)
            {
                if (NotifySendProgress != null)
                    NotifySendProgress(path, progress, bytesTransferred, actualTransferOrAlreadyHaveit);
            };
        }

        /// <summary>
        /// True when the service holds the file afterwards (resultCode Success), or, asking only,
        /// when it does not have it yet (resultCode Async). False with resultCode, LastErrorResponse
        /// and errorResponseCode set otherwise.
        /// </summary>
        public bool BackupFile(BackupFileInfo fileInfo)
        {
            pathSending = actualPathSending = fileInfo.path;
            if (!File.Exists(fileInfo.path))
            {
                resultCode = ResultCode.ErrPathNotFound;
                return false;
            }
            BackupStatistics statistics = Configuration.Instance.BackupStatistics;
            long size = new FileInfo(fileInfo.path).Length;
            string fileParameters = "&path=" + HttpUtility.UrlEncode(fileInfo.path) + "&id=" + new MemoID(fileInfo.path).StringID + "&size=" + size;

            if (!fileInfo.Prefetched)
            {
                if (!Post("hv" + fileParameters, false))
                    return false;
                if (response[ServerResponseParameter.Response] == "1")
                {
                    statistics.numFilesAlreadyHaveit++;
                    resultCode = ResultCode.Success;
                    if (NotifySendResult != null)
                        NotifySendResult(fileInfo.path, ErrorLevel.Green);
                    return true;
                }
                if (OnlyDoYouHaveIt)
                {
                    resultCode = ResultCode.Async;
                    return true;
                }
            }

            transferProgress.totalFileSize = size;
            long offset = 0;
            do
            {
                long length = Math.Min(segmentSize, size - offset);
                transferProgress.segmentOffsetInTotalFile = offset;
                transferProgress.currentSegmentSize = length;
                if (!Post("up" + fileParameters + "&off=" + offset + "&data=" + urlsafe_Base64_Encode(fileInfo.path, offset, length), true))
                {
                    statistics.numSegmentsFailed++;
                    return false;
                }
                statistics.numSegmentsPhysicallySent++;
                offset += length;
                if (offset < size)
                    WaitDelay();
            }
            while (offset < size);

            if (response[ServerResponseParameter.Response] != "1")
            {
                resultCode = ResultCode.ErrNetUploadRejectFileChanged;
                return false;
            }
            statistics.numFilesActuallyTransferred++;
            resultCode = ResultCode.Success;
            return true;
        }

        protected override void SetServerError()
        {
            resultCode = requestAborted ? ResultCode.ConnectionAborted : ResultCode.ErrNetUnavailable;
        }

        /// <summary>
        /// Posts one request of the file. A refusal's err names its result code.
        /// </summary>
        private bool Post(string postData, bool wantUpdateProgress)
        {
            string reply;
            posted = true;
            try
            {
                reply = DoPost("a=" + postData + GetPostRequestUserInfo(), wantUpdateProgress);
            }
            catch (WebException e)
            {
                LastErrorResponse = e.Message;
                postFailed = true;
                if (OnConnectionErrorShouldRetry(e))
                    return Post(postData, wantUpdateProgress);
                return false;
            }
            response = ParseResponse(reply);
            string value;
            int delay;
            if (response.TryGetValue(ServerResponseParameter.Delay, out value) && int.TryParse(value, out delay))
                serverDelayMs = delay;
            long size;
            if (response.TryGetValue(ServerResponseParameter.SegmentSize, out value) && long.TryParse(value, out size) && size > 0)
                segmentSize = size;
            if (response.TryGetValue(ServerResponseParameter.Response, out value) && (value == "0" || value == "1"))
                return true;

            LastErrorResponse = reply;
            response.TryGetValue(ServerResponseParameter.ErrorResponse, out errorResponseCode);
            ResultCode refusal;
            resultCode = Enum.TryParse(errorResponseCode, out refusal) ? refusal : ResultCode.ErrNetUploadRejectUploadServerException;
            BramevioApplication application = BramevioApplication.Instance;
            if (resultCode == ResultCode.ErrNetUploadReject_FileNoAuthorUploadError && application.OnAccountProblemMustCheckNature != null)
                application.OnAccountProblem(application.OnAccountProblemMustCheckNature());
            return false;
        }

        /// <summary>
        /// After a post, waits what the service asked for or what the speed setting asks for,
        /// whichever is longer, and at least the retry pause after a post that failed; an Abort
        /// ends the wait.
        /// </summary>
        public void WaitDelay()
        {
            if (!posted)
                return;
            int level = Configuration.Instance.ThrottleManual;
            if (level < 0 || level >= ThrottleDelayMs.Length)
                level = InactiveTimer.Instance.IdleTimeSeconds > IdleSecondsForFullSpeed ? ThrottleDelayMs.Length - 1 : ThrottleAutomaticLevel;
            int delay = Math.Max(Math.Max(serverDelayMs, ThrottleDelayMs[level]), postFailed ? BuildConfiguration.InactivitySleepTime : 0);
            for (int waited = 0; waited < delay && !requestAborted; waited += 50)
                Thread.Sleep(50);
        }
    }
}
