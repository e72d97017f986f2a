using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MA.Utility
{
    /// <summary>
    /// How long the user has not touched keyboard or mouse, read from user32 once a second.
    /// </summary>
    class InactiveTimer
    {
        [StructLayout(LayoutKind.Sequential)]
        struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        private static InactiveTimer instance = new InactiveTimer();
        public static InactiveTimer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Held in a field so the timer stays referenced and keeps firing.
        /// </summary>
        private Timer timer;
        private long idleTimeSeconds;

        public long IdleTimeSeconds
        {
            get { return idleTimeSeconds; }
        }

        public void Initialize()
        {
            // A second call does nothing; the first reading runs at once.
            if (timer == null)
                timer = new Timer(Update, null, 0, 1000);
        }

        private void Update(object state)
        {
            LASTINPUTINFO info = new LASTINPUTINFO();
            info.cbSize = (uint)Marshal.SizeOf(info);
            // Both ticks are unsigned milliseconds, so the difference stays right across a wrap of
            // the tick count. For example, 5000 − 2000 = 3000 ms gives 3 seconds.
            if (GetLastInputInfo(ref info))
                idleTimeSeconds = ((uint)Environment.TickCount - info.dwTime) / 1000;
        }
    }
}
