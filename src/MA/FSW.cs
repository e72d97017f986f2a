using System.Collections.Generic;
using System.IO;

namespace MA
{
    /// <summary>
    /// Watches the folders to back up and hands the folder of a new or changed file to the
    /// crawler, boosted, unless that folder is excluded.
    /// </summary>
    class FSW
    {
        private List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();

        public FSW()
        {
            foreach (string folder in Configuration.Instance.FoldersToBackup)
            {
                // Watchers exist only for folders present at construction. A missing folder would
                // make the FileSystemWatcher constructor throw.
                if (!Directory.Exists(folder))
                    continue;
                FileSystemWatcher watcher = new FileSystemWatcher(folder);
                watcher.IncludeSubdirectories = true;
                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.Size;
                watcher.Changed += OnChanged;
                watcher.Created += OnChanged;
                watcher.Renamed += OnChanged;
                watcher.EnableRaisingEvents = true;
                watchers.Add(watcher);
            }
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            // A created or renamed folder is crawled itself; for a file, its containing folder is
            // crawled.
            string folder = Directory.Exists(e.FullPath) ? e.FullPath : Path.GetDirectoryName(e.FullPath);
            Crawler crawler = BackupQueueManager.Instance.Crawler;
            // Events arrive on thread-pool threads and are dropped while no crawler exists.
            if (crawler != null && FilesToBackupSelectionPolicy.IsFolderToBackup(Configuration.Instance.FoldersToBackup,
                FilesToBackupSelectionPolicy.ExcludeFolders_Working, folder))
            {
                crawler.CrawlFolderThatChanged(folder, true);
            }
        }

        public void Stop()
        {
            foreach (FileSystemWatcher watcher in watchers)
            {
                // Raising is turned off before disposing so no handler runs mid-teardown. Clearing
                // makes a second Stop do nothing.
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
            watchers.Clear();
        }
    }
}
