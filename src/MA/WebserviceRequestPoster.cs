/*
 * Base for classes that post form-encoded or binary data to a configurable web service URL and
 * parse its line-based key=value replies. The constructor subscribes to the application's closing
 * event so that closing aborts the current request, and Dispose removes that subscription. DoPost
 * writes the body in chunks sized from a throughput figure shared by all instances, and it can
 * report progress through TransferProgress, which maps per-segment progress onto the whole file.
 * Helpers build the user-info parameters and read file segments, raw or as URL-safe Base64, for
 * upload.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;

using System.IO;
using System.Web;

using System.Threading;
using System.Windows.Forms;// MessageBox

namespace MA
{
    class WebserviceRequestPoster : IDisposable
    {
        public delegate void NotifySendProgressDelegate(string path, float progress, int bytesTransferred, bool actualTransferOrAlreadyHaveit);

        protected class TransferProgress
        {
            /// <summary>
            /// The segment's offset and size, together with the total file size, turn progress
            /// within one posted segment into progress across the whole file.
            /// </summary>
            public long segmentOffsetInTotalFile = 0;
            public long totalFileSize = 1;
            public long currentSegmentSize = 1;

            /// <summary>
            /// This must be assigned before DoPost runs with wantUpdateProgress true, because
            /// NotifySendProgress invokes it without a null check.
            /// </summary>
            public NotifySendProgressDelegate DoNotifySendProgress;

            public void NotifySendProgress(string path, float progress, int bytesTransferred, bool actualTransferOrAlreadyHaveit)
            {
                float adjustedProgress = progress;
                if (adjustedProgress >= 0)
                {
                    if (totalFileSize > 0)
                    {
                        // A 500-byte segment at offset 1000 of a 2000-byte file, half sent, gives
                        // (500*0.5+1000)/2000 = 0.625. Negative progress values skip this and pass
                        // through unchanged.
                        adjustedProgress = ((currentSegmentSize * progress) + segmentOffsetInTotalFile) / totalFileSize;
                    }
                    else
                    {
                        adjustedProgress = 0;
                    }
                }
                DoNotifySendProgress(path, adjustedProgress, bytesTransferred, actualTransferOrAlreadyHaveit);
            }
        }

        protected TransferProgress transferProgress = new TransferProgress();

        protected string pathSending = "";
        /// <summary>
        /// This is the path that DoPost passes to the progress callback.
        /// </summary>
        protected string actualPathSending = "";

        /// <summary>
        /// Subclasses point this at another service before calling DoPost, as the trial and
        /// purchase requests do.
        /// </summary>
        private string webserviceURL = BuildConfiguration.WebserviceURL;
        protected string WebserviceURL
        {
            get { return webserviceURL; }
            set { webserviceURL = value; }
        }

        protected bool UseMultipart = false;

        public Model.ResultCode resultCode;
        /// <summary>
        /// Once set, this stays set on this instance, and each later DoPost returns an empty string
        /// without contacting the server.
        /// </summary>
        public bool requestAborted = false;

        private void OnProgramClose()
        {
            Abort();
        }

        /// <summary>
        /// Holds the request most recently created by DoPost, so that Abort, which can run from the
        /// closing event, can cancel it.
        /// </summary>
        HttpWebRequest Request = null;

        public WebserviceRequestPoster()
        {
            BramevioApplication.Instance.OnProgramClosing += OnProgramClose;
        }

        public void Dispose()
        {
            BramevioApplication.Instance.OnProgramClosing -= OnProgramClose;
        }

        /// <summary>
        /// Static, so throughput measured by one instance sets the chunk size for every instance.
        /// It starts at 1 KB and is kept between 1 KB and 100 KB after each measured post.
        /// </summary>
        static int bytePerSec = 1024;

        /// <summary>
        /// Static guard so that a second connection failure while the warning is open returns at
        /// once instead of showing another box.
        /// </summary>
        static bool AvoidHttpsProblemReentry = false;

        public void Abort()
        {
            requestAborted = true;
            if (Request != null)
            {
                Request.Abort();
            }
        }

        // HttpWebRequest.ServerCertificateValidationCallback Delegate
        private bool RemoteCertificateValidationCallback(System.Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a server certificate only when there are no SSL policy errors.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        private bool PromptIgnoreHttpsCertificateProblems()
        {
            if (AvoidHttpsProblemReentry)
            {
                return false;
            }
            // The warning is shown and the program is asked to close; every path returns false.
            AvoidHttpsProblemReentry = true;

            MessageBox.Show(MA.UI.ResourceText.HttpsCertificateWarning, MA.UI.ResourceText.ProgramName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            BramevioApplication.Instance.RequestProgramClose();

            AvoidHttpsProblemReentry = false;
            return false;
        }

        /// <summary>
        /// Hook for subclasses to record a server error; the base does nothing.
        /// </summary>
        protected virtual void SetServerError()
        {
        }

        /// <summary>
        /// SetServerError runs for every exception. A retry is requested only if the certificate
        /// prompt returns true, and that prompt returns false on every path.
        /// </summary>
        protected bool OnConnectionErrorShouldRetry(Exception ex)
        {
            bool shouldRetry = false;

            if (ex is WebException)
            {
                WebException webex = (WebException)ex ;

                if (webex.Status == WebExceptionStatus.SecureChannelFailure || webex.Status == WebExceptionStatus.TrustFailure)
                {
                    if (PromptIgnoreHttpsCertificateProblems())
                    {
                        shouldRetry = true;
                    }
                }
            }

            SetServerError();

            return shouldRetry;
        }

        /// <summary>
        /// The order must match ServerResponseParameter, because ParseResponse uses each enum value
        /// as the index into this array. The 15 names line up with the 15 members before
        /// ParametersCount.
        /// </summary>
        static string[] ServerResponseParameterNames = new string[] { "resp", "delay", "segsize", "url", "action", "textmesssage", "urlmesssage", "reason", "un", "pw",
                "scratchcode", "trialaccountmode", "error_type", "err", "token" };

        public enum ServerResponseParameter
        {
            Response,
            Delay,
            SegmentSize,
            DeploymentURL,
            Action,
            ShowTestMessage,
            UrlMessage,
            FailureReason,
            ReturnedUsername,
            ReturnedPassword,
            ScratchCode,
            TrialAccountMode,
            UserAuthAccountErrorCode,
            ErrorResponse,
            AuthToken,
            ParametersCount
        }

        public string LastErrorResponse = "";
        public string errorResponseCode = "";

        protected string GetPostRequestUserInfo()
        {
            return GetPostRequestUserInfo(Configuration.Instance.UserName, Configuration.Instance.PassWord);
        }

        protected string GetPostRequestUserInfo(string username, string password)
        {
            Model.Network.HttpPost postRequest = new MA.Model.Network.HttpPost();
            postRequest.SetFirstParameter(false);

            GetPostRequestUserInfo(postRequest, username, password);

            return postRequest.GetRequest();
        }

        protected void GetPostRequestUserInfo(Model.Network.HttpPost postRequest)
        {
            GetPostRequestUserInfo(postRequest, Configuration.Instance.UserName, Configuration.Instance.PassWord);
        }

        protected void GetPostRequestUserInfo(Model.Network.HttpPost postRequest, string username, string password)
        {
            // The user-info parameters are the credentials, the machine value from Configuration,
            // the build number, OS and runtime versions, and the idle time in seconds.
            postRequest.AddParameter("un", username);
            postRequest.AddParameter("pw", password);
            postRequest.AddParameter("pc", Configuration.Instance.PC);
            postRequest.AddParameter("ver", BuildConfiguration.BuildNumber.ToString());
            postRequest.AddParameter("platfm", "Windows (" + System.Environment.OSVersion + ")");
            postRequest.AddParameter("dotnet", System.Environment.Version.ToString());
            postRequest.AddParameter("its", MA.Utility.InactiveTimer.Instance.IdleTimeSeconds.ToString());
        }

        public static Dictionary<ServerResponseParameter, string> ParseResponse(string strResponse)
        {
            // The reply is split on '\n' only, so a '\r' from CRLF line endings stays at the end
            // of the value. For example, "resp=0\nscratchcode=X1" gives Response "0" and
            // ScratchCode "X1".
            string[] lines = strResponse.Split('\n');
            Dictionary<ServerResponseParameter, string> ResponseKeyValue = new Dictionary<ServerResponseParameter, string>();
            for (int i = 0; i < lines.Length; i++)
            {
                for (int p = 0; p < (int)ServerResponseParameter.ParametersCount; p++)
                {
                    string strKey = ServerResponseParameterNames[p] + "=";
                    // The key includes "=", so "err=" does not match "error_type=". Lines with no
                    // known key are ignored, and a repeated key makes Dictionary.Add throw
                    // ArgumentException.
                    if (lines[i].StartsWith(strKey))
                    {
                        ResponseKeyValue.Add((ServerResponseParameter)p, lines[i].Substring(strKey.Length));
                        break;
                    }
                }
            }
            return ResponseKeyValue;
        }

        public static void ArtificialDelay()
        {
        }

        protected string DoPost(string strPostData, bool wantUpdateProgress)
        {
            return DoPost(System.Text.Encoding.UTF8.GetBytes(strPostData), wantUpdateProgress);
        }

        protected string DoPost(byte[] postData, bool wantUpdateProgress)
        {
            // Checked once before the request is built; an abort during the transfer instead
            // cancels Request.
            if (requestAborted)
            {
                return "";
            }

            Request = (HttpWebRequest)WebRequest.Create(WebserviceURL);
            Request.Method = "POST";
            Request.UserAgent = "Bramevio";
            Request.ContentLength = postData.Length;


            if (UseMultipart)
            {
                Request.ContentType = "application/octet-stream";
            }
            else
            {
                Request.ContentType = "application/x-www-form-urlencoded";
            }

            Request.KeepAlive = true;

            Request.UnsafeAuthenticatedConnectionSharing = true;

            Request.Timeout = Configuration.Instance.HttpTimeoutMs;

            if (Configuration.Instance.ProxyUsername.Length > 0)
            {
                Request.Proxy.Credentials = new NetworkCredential(Configuration.Instance.ProxyUsername, Configuration.Instance.ProxyPassword);
            }

            Request.SendChunked = true;

            Stream Request_st = Request.GetRequestStream();
            DateTime benchmarkStart = DateTime.Now;

            // Rounds the shared rate down to a whole number of kilobytes. Because the rate is at
            // least 1024, the chunk is never zero and the loop always advances; for example, 5000
            // becomes 4096.
            int neededBytesPerSec = bytePerSec - bytePerSec % 1024;

            ArtificialDelay();
            long sent = 0;
            while (sent < postData.Length)
            {
                // A 10000-byte body with 4096-byte chunks is written as 4096, 4096 and 1808 bytes,
                // reporting progress of 0.4096, 0.8192 and 1.0.
                int batchsize = (int)Math.Min(postData.Length - sent, neededBytesPerSec);
                Request_st.Write(postData, (int)sent, batchsize);
                float actualProgress = ((float)sent + batchsize) / postData.Length;
                if (wantUpdateProgress)
                {
                    transferProgress.NotifySendProgress(actualPathSending, actualProgress, batchsize, true);
                }

                ArtificialDelay();

                // Advancing by the full chunk overshoots the length only on the last batch, which
                // ends the loop.
                sent += neededBytesPerSec;
            }

            if (wantUpdateProgress)
            {
                // Bytes divided by elapsed milliseconds, times 1000. For example, 50000 bytes in
                // 500 ms gives 100000 B/s, under the 102400 cap. The final notification then
                // reports 1.0 with -1 bytes.
                bytePerSec = (int)(postData.Length / (new TimeSpan(DateTime.Now.Ticks - benchmarkStart.Ticks)).TotalMilliseconds * 1000.0);
                bytePerSec = Math.Max(1024, bytePerSec);
                bytePerSec = Math.Min(100 * 1024, bytePerSec);

                transferProgress.NotifySendProgress(actualPathSending, 1.0f, -1, true);
            }

            Request_st.Close();

            // GetResponse throws WebException for error status codes, so callers see server errors
            // as exceptions rather than as a reply string.
            HttpWebResponse response = (HttpWebResponse)Request.GetResponse();
            StreamReader Response_s = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);

            string ResponseString = Response_s.ReadToEnd();

            Response_s.Close();
            response.Close();

            return ResponseString;
        }

        private byte[] ReadAllBytes(string filename, long offset, long mandatorySize)
        {
            // Sharing ReadWrite and Delete lets other processes keep the file open, or delete it,
            // while this segment is read. The returned buffer is always exactly mandatorySize
            // bytes long.
            using (FileStream fs = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                fs.Position = offset;
                byte[] buffer = new byte[mandatorySize];
                fs.Read(buffer, 0, (int)mandatorySize);
                return buffer;
            }
        }

        public string urlsafe_Base64_Encode(string pathName, long offset, long size)
        {
            string ret = "";
            try
            {
                ret = Convert.ToBase64String(ReadAllBytes(pathName, offset, size));

                // Makes the encoding URL-safe by replacing + and / and dropping padding. For
                // example, 4 bytes encode to 8 characters ending in "==", which become 6.
                ret = ret.Replace("+", "-");
                ret = ret.Replace("/", "_");
                ret = ret.Replace("=", "");
            }
            catch (System.IO.IOException ex)
            {
                // File errors and running out of memory both surface to callers as the same read
                // exception; the memory case is also logged with the path.
                throw new BramevioFileAccessWhileReadingException(ex);
            }
            catch (System.OutOfMemoryException ex)
            {
                Logger.Instance.log("OUT of Memory in urlsafe_Base64_Encode for file: " + pathName + "\n" + ex.ToString());
                throw new BramevioFileAccessWhileReadingException(ex);
            }

            return ret;
        }

        public byte[] ReadFileSegment(string pathName, long offset, long size)
        {
            try
            {
                return ReadAllBytes(pathName, offset, size);
            }
            catch (System.IO.IOException ex)
            {
                throw new BramevioFileAccessWhileReadingException(ex);
            }
            catch (System.OutOfMemoryException ex)
            {
                Logger.Instance.log("OUT of Memory in ReadFileSegment for file: " + pathName + "\n" + ex.ToString());
                throw new BramevioFileAccessWhileReadingException(ex);
            }
        }

        private string PathToFileName( string path )
        {
            // Both separators are mapped to '#' so one split handles either. "C:\dir/a.txt" yields
            // "a.txt", and a trailing separator yields "".
            path = path.Replace('/', '#');
            path = path.Replace('\\', '#');

            string[] p = path.Split('#');
            return p[p.Length - 1];
        }
        
        private string FileNameToExtension( string fn )
        {
            // Returns the text after the last dot, or the whole name when there is no dot;
            // "a.tar.gz" gives "gz".
            string[] f = fn.Split('.');
            return f[f.Length - 1];
        }
    }
}
