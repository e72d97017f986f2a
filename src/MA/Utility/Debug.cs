namespace MA.Utility
{
    /// <summary>
    /// Trace output for debug builds only: what it writes (post data, passwords included) never
    /// reaches the log file.
    /// </summary>
    static class Debug
    {
        [System.Diagnostics.Conditional("DEBUG")]
        public static void WriteLine(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }
    }

    enum ErrorModeFlags
    {
        SEM_FAILCRITICALERRORS = 0x0001
    }
}
