using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MA.Model;
using MA.UI;
using MA.Utility;

namespace MA
{
    /// <summary>
    /// The backup engine: the queue of files by score, the crawler that fills it, and what the
    /// uploaders and the windows ask of it. A file needs a backup while it changed after its last
    /// backup and has not failed more often than Configuration allows.
    /// </summary>
    class BackupQueueManager
    {
        private static BackupQueueManager instance = new BackupQueueManager();
        public static BackupQueueManager Instance
        {
            get { return instance; }
        }

        private BackupQueueSignalled queue = new BackupQueueSignalled();
        private Crawler crawler;
        private FilesToBackupSelectionPolicy selectionPolicy = new FilesToBackupSelectionPolicy();
        private FileErrorPolicy fileIOErrorPolicy = new FileErrorPolicy();
        private System.Threading.Timer statusWatch;
        private bool paused;
        /// <summary>
        /// Set by the full launch, which loads the saved queue: before it the status watch judges
        /// nothing and an exit leaves the saved queue as it was.
        /// </summary>
        private bool savedQueueLoaded;
        private string timeToFinish = "";

        public bool Aborting;
        /// <summary>
        /// Above zero while a BackupStatusWatchSuspend is alive: the status watch then skips its
        /// turns.
        /// </summary>
        public int BackupStatusWatchSuspendRef;

        private BackupQueueManager()
        {
            queue.OnQueueEmpty += OnQueueEmpty;
        }

        private string QueueFile
        {
            get { return Configuration.UserDataFolder + Paths.DirectorySeparator + "backupQueue.dat"; }
        }

        public Configuration Config
        {
            get { return Configuration.Instance; }
        }

        public ICrawlingState CrawlerState
        {
            get { return queue.CrawlerState; }
        }

        internal Crawler Crawler
        {
            get { return crawler; }
        }

        public FileErrorPolicy FileIOErrorPolicy
        {
            get { return fileIOErrorPolicy; }
        }

        public bool IsCrawling
        {
            get { return crawler != null && crawler.IsCrawling; }
        }

        public bool BackupTemporarilyPaused
        {
            get { return paused; }
        }

        #region Lifetime

        /// <summary>
        /// Sets up the excluded folders, loads the saved queue into the live one when asked and
        /// (re)starts the crawler, which keeps a pass asked of it before. With showUI the user is
        /// looking, so the crawler may start at once.
        /// </summary>
        public void Initialize(bool doDeserialize, bool showUI)
        {
            if (crawler != null)
                crawler.Abort();
            FilesToBackupSelectionPolicy.SetupExcludedFolders();
            if (doDeserialize && File.Exists(QueueFile))
                queue.Deserialize(QueueFile, 0);
            savedQueueLoaded |= doDeserialize;
            if (crawler == null)
                crawler = new Crawler(this);
            if (showUI)
                crawler.AllowToStartNowWithoutWaiting();
            crawler.Start();
            if (statusWatch == null)
                statusWatch = new System.Threading.Timer(WatchBackupStatus, null, 1000, 1000);
        }

        public void OnClose()
        {
            if (statusWatch != null)
                statusWatch.Dispose();
            statusWatch = null;
            if (crawler != null)
                crawler.Abort();
            if (savedQueueLoaded)
                queue.Serialize(QueueFile, false);
        }

        private void WatchBackupStatus(object state)
        {
            BramevioController controller = BramevioController.Instance;
            if (BackupStatusWatchSuspendRef > 0 || controller == null || !savedQueueLoaded || controller.FileDispatcher == null)
                return;
            lock (this)
            {
                controller.BackupLog.UpdateBackupStatus();
                controller.UpdateLaunchBackupStatus();
            }
        }

        private void OnQueueEmpty()
        {
            if (BramevioController.Instance != null)
                BramevioController.Instance.BackupLog.OnQueueEmpty();
        }

        #endregion

        #region Crawling

        public void SpawnInitialCrawling()
        {
            if (crawler != null)
                crawler.SetInitialCrawling();
        }

        public void AllowCrawlerToStartNowWithoutWaiting()
        {
            if (crawler != null)
                crawler.AllowToStartNowWithoutWaiting();
        }

        /// <summary>
        /// The crawler's pause: while the backup is suspended it goes on one item a second.
        /// </summary>
        public void CrawlProgress()
        {
            if (paused)
                Thread.Sleep(BuildConfiguration.InactivitySleepTime);
        }

        /// <summary>
        /// Queues a file the selection policy takes, scored by BackupPriorityMetric. A queued file
        /// is scored again only when its date or size changed.
        /// </summary>
        public void DoAddFile(string path, bool forceAdd)
        {
            if (!selectionPolicy.IsToBackup(path))
                return;
            FileInfo file = new FileInfo(path);
            BackupFileInfo fileInfo = queue.Contains(path);
            if (fileInfo != null && fileInfo.lastModified == file.LastWriteTime && fileInfo.size == file.Length)
                return;
            if (fileInfo == null)
                fileInfo = new BackupFileInfo();
            fileInfo.path = path;
            fileInfo.lastModified = file.LastWriteTime;
            fileInfo.size = file.Length;
            fileInfo.ForceInclusion |= forceAdd;
            fileInfo.score = new BackupPriorityMetric(path, fileInfo.lastModified, fileInfo.lastBackup, fileInfo.NumOfBackups,
                Configuration.Instance.BackupStatistics.DateBackupStart, fileInfo.size).GetScore();
            queue.Update(fileInfo);
        }

        #endregion

        #region Dispatching

        private static bool NeedsBackup(BackupFileInfo fileInfo)
        {
            return !fileInfo.ExcludeFromBackup && fileInfo.lastModified > fileInfo.lastBackup
                && fileInfo.NumOfFailures <= Configuration.NumOfFailedAttemptsBeforeDeclareFailure;
        }

        /// <summary>
        /// The files that need a backup, in score order.
        /// </summary>
        private List<BackupFileInfo> FilesToBackup()
        {
            List<BackupFileInfo> files = new List<BackupFileInfo>();
            BackupFileInfo fileInfo;
            for (int i = 0; (fileInfo = queue.GetItemByOrder(i)) != null; i++)
            {
                if (NeedsBackup(fileInfo))
                    files.Add(fileInfo);
            }
            return files;
        }

        /// <summary>
        /// Blocks until a file needs a backup and did not fail in the last seconds, or the queue is
        /// suspended (null).
        /// </summary>
        public BackupFileInfo GetNextFileToDispatch(AbortableSleep sleeper)
        {
            while (queue.PollTopOfStackByScore() != null)
            {
                BackupFileInfo fileInfo;
                for (int i = 0; (fileInfo = queue.GetItemByOrder(i)) != null; i++)
                {
                    if (NeedsBackup(fileInfo) && fileIOErrorPolicy.CheckFileLastIOError(fileInfo, sleeper))
                        return fileInfo;
                }
                sleeper.Sleep(BuildConfiguration.InactivitySleepTime);
            }
            return null;
        }

        /// <summary>
        /// The file at that place of the queue when it needs a backup, else null.
        /// </summary>
        public BackupFileInfo GetNextFileToDispatch(int orderFromTop)
        {
            BackupFileInfo fileInfo = queue.GetItemByOrder(orderFromTop);
            return (fileInfo != null && NeedsBackup(fileInfo)) ? fileInfo : null;
        }

        public void PushAtTheEnd(BackupFileInfo fileInfo, bool markSuccess)
        {
            queue.PushAtTheEnd(fileInfo, markSuccess);
        }

        public void Update(BackupFileInfo fileInfo)
        {
            queue.Update(fileInfo);
        }

        public void Remove(string path)
        {
            queue.Remove(path);
        }

        public void MultiplyScore(string path, double factor)
        {
            BackupFileInfo fileInfo = queue.Contains(path);
            if (fileInfo == null)
                return;
            fileInfo.score *= factor;
            queue.Update(fileInfo);
        }

        /// <summary>
        /// Remembered in the configuration, so BackupPriorityMetric lowers the files it scores later
        /// too.
        /// </summary>
        public void LowerExtensionPriority(string extension)
        {
            extension = extension.ToLower();
            int timesLowered;
            Configuration.Instance.ExtensionsLowered.TryGetValue(extension, out timesLowered);
            Configuration.Instance.ExtensionsLowered[extension] = timesLowered + 1;
            queue.AllExtensionsMultiplyScore(extension, BackupPriorityMetric.UserLowereredScoreFactor);
        }

        /// <summary>
        /// Puts the file above every other, and has the uploader drop the file it is sending for it.
        /// A trial user's limit still holds.
        /// </summary>
        public void UploadNow(string path)
        {
            FileInfo file = new FileInfo(path);
            long fileLimit = Configuration.Instance.GetFileLimit();
            if (!file.Exists || (fileLimit > 0 && file.Length > fileLimit))
                return;
            FileDispatcherManager dispatcher = BramevioController.Instance == null ? null : BramevioController.Instance.FileDispatcher;
            if (dispatcher != null)
                dispatcher.ResyncPrepare();
            BackupFileInfo fileInfo = queue.Contains(path);
            if (fileInfo == null)
                fileInfo = new BackupFileInfo();
            BackupFileInfo top = queue.GetTopOfStackByScore();
            fileInfo.path = path;
            fileInfo.lastModified = file.LastWriteTime;
            fileInfo.size = file.Length;
            fileInfo.ForceInclusion = true;
            fileInfo.score = Math.Max(fileInfo.score, top == null ? 0 : top.score + 1);
            queue.Update(fileInfo);
            if (dispatcher != null)
            {
                dispatcher.SkipFileIfIsNotTheCurrent(path);
                dispatcher.ResyncRestart();
            }
        }

        public void SuspendQueueAndUnblockPolling(bool aborting)
        {
            paused = aborting;
            queue.SuspendQueueAndUnblockPolling(aborting);
        }

        #endregion

        #region Backup maintenance

        /// <summary>
        /// Failed files get new attempts, and every folder is crawled again.
        /// </summary>
        public void RefreshBackup()
        {
            queue.ResetFailures();
            SpawnInitialCrawling();
        }

        /// <summary>
        /// Drops queued files that are gone or no longer selected.
        /// </summary>
        public void ValidateBackup()
        {
            FilesToBackupSelectionPolicy.SetupExcludedFolders();
            queue.ValidateAllFiles(delegate(string path)
            {
                return File.Exists(path) && selectionPolicy.IsToBackup(path);
            });
        }

        /// <summary>
        /// Forgets the whole queue, so the next crawl finds every file as new.
        /// </summary>
        public void RestartBackup()
        {
            queue.Clear();
        }

        public void StartNewBackupCycle()
        {
            BramevioController.Instance.BackupLog.BackupRestarting();
            RefreshBackup();
        }

        #endregion

        #region Figures

        public long NumFiles
        {
            get { return queue.ItemsCount; }
        }

        public long QueueSize
        {
            get { return queue.ItemsCount; }
        }

        public long NumFilesEverBackedUp
        {
            get { return queue.NumItemsBackedUp; }
        }

        public long NumToBackup
        {
            get { return FilesToBackup().Count; }
        }

        public long NumBackedupFiles
        {
            get { return NumFiles - NumToBackup; }
        }

        public long GetFileClassCount(FileClass fileClass)
        {
            return queue.GetItemsCount(fileClass);
        }

        public long GetFileClassCountBackedup(FileClass fileClass)
        {
            return queue.GetNumItemsBackedUp(fileClass);
        }

        private static int Percent(long part, long total)
        {
            return total == 0 ? 0 : (int)Math.Min(100, part * 100 / total);
        }

        public int GetBackupProgress()
        {
            return Percent(queue.NumItemsBackedUp, queue.ItemsCount);
        }

        public int GetBackupProgress(FileClass fileClass)
        {
            return Percent(GetFileClassCountBackedup(fileClass), GetFileClassCount(fileClass));
        }

        public string GetBackupProgressStatMessage(bool shortMessage)
        {
            string message = Math.Min(queue.NumItemsBackedUp, NumFiles) + "/" + NumFiles + " " + ResourceText.Files;
            if (shortMessage)
                return message;
            return message + " (" + UnitsFormatting.GetFileSizeFormatted(GetTotalSizeBackedUp()) + "/" +
                UnitsFormatting.GetFileSizeFormatted(GetTotalSize()) + ")";
        }

        public long GetTotalSize()
        {
            return queue.GetTotalSize();
        }

        public long GetTotalSizeToBackup()
        {
            long size = 0;
            foreach (BackupFileInfo fileInfo in FilesToBackup())
                size += fileInfo.size;
            return size;
        }

        public long GetTotalSizeBackedUp()
        {
            return GetTotalSize() - GetTotalSizeToBackup();
        }

        /// <summary>
        /// The bytes left at the upload speed of the moment; empty while nothing is moving.
        /// </summary>
        public void UpdateTimeToFinish()
        {
            FileDispatcherManager dispatcher = BramevioController.Instance.FileDispatcher;
            double bytesPerSec = dispatcher == null ? 0 : dispatcher.CurrentBytesPerSec;
            if (bytesPerSec <= 0)
            {
                timeToFinish = "";
                return;
            }
            TimeSpan left = TimeSpan.FromSeconds(GetTotalSizeToBackup() / bytesPerSec);
            timeToFinish = string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
        }

        public string GetTimeToFinish()
        {
            return timeToFinish;
        }

        public bool IsBackupQueueEmpty()
        {
            return NumToBackup == 0;
        }

        public bool IsBackupReallyComplete()
        {
            return IsBackupQueueEmpty() && !IsCrawling;
        }

        public BackupFileInfo FindFile(string path)
        {
            return queue.Contains(path);
        }

        public List<BackupStatus> GetFailuresReport()
        {
            return queue.GetFailuresReport();
        }

        public string GetQueueDump()
        {
            return queue.GetDebugDump();
        }

        #endregion
    }
}
