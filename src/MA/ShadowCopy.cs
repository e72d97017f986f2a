using MA.Model;

namespace MA
{
    /// <summary>
    /// Reading a locked file through a volume shadow copy needs the Windows shadow copy service,
    /// which this program has no client for: no next attempt goes through a shadow copy, so
    /// FileErrorPolicy lowers the file's priority and it is tried again later.
    /// </summary>
    class ShadowCopy
    {
        private static ShadowCopy instance = new ShadowCopy();
        public static ShadowCopy Instance
        {
            get { return instance; }
        }

        public bool NextAttemptWithShadowCopy(BackupFileInfo fileInfo)
        {
            return false;
        }
    }
}
