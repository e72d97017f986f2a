using System;
using MA.Utility;

namespace MA
{
    /// <summary>
    /// Reports an error without stopping the caller: it goes to the log file and, as a row, to the
    /// main window's result log.
    /// </summary>
    public class ErrorHandling
    {
        private static ErrorHandling instance = new ErrorHandling();
        public static ErrorHandling Instance
        {
            get { return instance; }
        }

        public void ReportError(Exception e)
        {
            Logger.Instance.log("Error: " + e.ToString());
            PostMessage(e.Message);
        }

        public void ReportError(string message)
        {
            Logger.Instance.log("Error: " + message);
            PostMessage(message);
        }

        private void PostMessage(string message)
        {
            if (ResultLog.Instance.OnMessagePosted != null)
                ResultLog.Instance.OnMessagePosted(message);
        }
    }

    /// <summary>
    /// A file that could not be read while it was being sent; an IOException, so the uploader
    /// records that it could not access the file.
    /// </summary>
    public class BramevioFileAccessWhileReadingException : System.IO.IOException
    {
        public BramevioFileAccessWhileReadingException(Exception inner)
            : base(inner.Message, inner)
        {
        }
    }
}
