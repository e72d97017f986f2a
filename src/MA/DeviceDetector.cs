using System.Collections.Generic;
using System.Threading;

namespace MA
{
    /// <summary>
    /// Notices drives that come or go, such as a USB disk, and has the backup crawl again, so the
    /// folders it holds are found.
    /// </summary>
    class DeviceDetector
    {
        private const int PollMilliseconds = 30000;
        private static DeviceDetector instance = new DeviceDetector();
        public static DeviceDetector Instance
        {
            get { return instance; }
        }

        private string drives;
        private Timer timer;

        public void Init()
        {
            drives = GetDrives();
            timer = new Timer(CheckDrives, null, PollMilliseconds, PollMilliseconds);
        }

        private static string GetDrives()
        {
            return string.Join("|", FileSystemUtils.GetSystemDrives(true).ToArray());
        }

        private void CheckDrives(object state)
        {
            string current = GetDrives();
            if (current == drives)
                return;
            drives = current;
            BackupQueueManager.Instance.RefreshBackup();
        }
    }
}
