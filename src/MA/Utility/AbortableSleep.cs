namespace MA.Utility
{
    /// <summary>
    /// Threading helper class exposing a "Sleep" call
    /// that blocks until the timeout elapses or a call to Abort is executed by another thread
    /// </summary>
    class AbortableSleep
    {
        /// <summary>
        /// The return value of WaitOne is discarded, so the caller cannot tell a timeout from an
        /// Abort.
        /// </summary>
        public void Sleep(int milliseconds)
        {
            this.sleepEvent.WaitOne(milliseconds, true);
        }  

        public void Abort()
        {
            this.sleepEvent.Set();
        }

        /// <summary>
        /// Resets the event, normally before
        /// the sleep operation
        /// </summary>
        public void Reset()
        {
            this.sleepEvent.Reset();
        }

        #region private
        /// <summary>
        /// Manual reset: after Abort, every later Sleep returns at once until Reset is called.
        /// </summary>
        System.Threading.EventWaitHandle sleepEvent = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
        #endregion private
    }
}
