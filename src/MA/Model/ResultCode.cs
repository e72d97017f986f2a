namespace MA.Model
{
    /// <summary>
    /// The outcome of one attempt to back up a file; EventLogResultCode tells the errors apart.
    /// </summary>
    public enum ResultCode
    {
        Success,
        Async,
        eNop,
        ErrBlocked,
        ErrPathNotFound,
        ErrFileIO,
        ErrNetTransfer,
        ErrNetUnavailable,
        ErrNetUploadRejectDisconnect,
        ErrNetUploadReject_FileNoAuthorUploadError,
        ErrNetUploadRejectTransientError,
        ErrNetUploadRejectUploadServerException,
        ErrNetUploadRejectFileChanged,
        FileNotFound,
        CantAccessFile,
        SocketException,
        ConnectionAborted,
        NoInternet,
        SkippedBecauseLocked
    }

    /// <summary>
    /// Two names for each level: the error policy's (Success, Retry, Failed, system_error) and the
    /// colours the log shows them in (Green, Yellow, Red, Purple).
    /// </summary>
    public enum ErrorLevel
    {
        Green,
        Yellow,
        Red,
        Purple,
        Success = Green,
        Retry = Yellow,
        Failed = Red,
        system_error = Purple
    }

    public static class EventLogResultCode
    {
        /// <summary>
        /// A success, a file the service already had, a deferred answer, a suspend, a skip or a
        /// file blocked by another machine is no error of the file.
        /// </summary>
        public static bool IsResultCodeError(ResultCode resultCode)
        {
            switch (resultCode)
            {
                case ResultCode.Success:
                case ResultCode.Async:
                case ResultCode.eNop:
                case ResultCode.ErrBlocked:
                case ResultCode.ConnectionAborted:
                case ResultCode.SkippedBecauseLocked:
                    return false;
            }
            return true;
        }
    }
}
