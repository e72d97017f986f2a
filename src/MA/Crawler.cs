using System;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using MA.Model;

namespace MA
{
    //Background thread which searches the filesystem for files to back up. If found
    //they are added to the BackupQueueManager which manages uploading of available data
    class Crawler
    {
        static DateTime TimeOfProgramStartup = DateTime.Now;
        const int TimeToWaitWhenNothingToDo = 2000;
        const int CrawlerRestartIntervalMinutes = 240 * 60;
        
        //We get an abort exception, we just ignore it (because we can exit the Crawl() function wherever need t),
        //we just have to make sure that we leave our function in a clean state
        private class AbortCrawlException : Exception 
        {
            public AbortCrawlException() { }
        }

        private BackupQueueManager queueManager;
        private ICrawlingState crawlingState;

        private bool isCrawling = false;

        public bool IsCrawling
        {
            get { return isCrawling; }
        }


        private bool forceImmediateStart = false;
        private bool seededCrawlingRunning = false;
        
        
        public Crawler(BackupQueueManager queueManager)
        {
            this.queueManager = queueManager;
            this.crawlingState = queueManager.CrawlerState;
        }

        private Thread crawlerThread;
        private bool aborting;

        /// <summary>
        /// Every check also reports progress to the queue manager, once per file and once per
        /// folder.
        /// </summary>
        private void CheckPauseOrAbort()
        {
            if (aborting)
                throw new AbortCrawlException();
            queueManager.CrawlProgress();
        }

        public bool CrawlFolderThatChanged(string path, bool boostScore)
        {//Why boost score: to give priority to FS monitor's notification.
            // A boosted path is queued even if it lies outside the selected folders.
            if (!boostScore)
            {
                if (!FilesToBackupSelectionPolicy.IsFolderToBackupOrAnyBelow(Configuration.Instance.FoldersToBackup, FilesToBackupSelectionPolicy.ExcludeFolders_Working, path))
                    return false;
            }
			this.crawlingState.AddOrUnmarkDirectoryAndDescendants(path, boostScore);
			
			// Not a seeded pass: its end is not recorded as a full crawl.
			return true;
        }

        private string FormatDirectory(string dir)
        {
            // A bare drive such as "C:" becomes "C:\", so the drive root is listed rather than
            // that drive's current directory.
            if (dir!=null && dir.Length==2)
                return dir + MA.Utility.Paths.DirectorySeparator;
            return dir;
        }

        private void CrawlFolder()
        {
            string path = null;
            try
            {
                bool forceAdd = false;
                path = crawlingState.GetNextFolderToCrawl(ref forceAdd);
                if (path == null)
                    throw new AbortCrawlException();

                if ((!forceAdd) && !FilesToBackupSelectionPolicy.IsFolderToBackupOrAnyBelow(this.queueManager.Config.FoldersToBackup, FilesToBackupSelectionPolicy.ExcludeFolders_Working, path))
                {
                    // An unselected folder is kept, marked as crawled, when a forced descendant
                    // still needs it as a path to reach that descendant.
                    if (!crawlingState.AnyDescendantForced(path))
                        crawlingState.RemoveDirectory(path);
                    else
                        crawlingState.MarkDirectoryCrawled(path);
                    //In this case, I do not have to remove the dirs with the same prefix.
                    //because we have ensured in AddDirectoriesForCrawling that only needed
                    //dirs are added. 
                    return;
                }

                string formattedPath = FormatDirectory(path);
                string[] subDirs = System.IO.Directory.GetDirectories(formattedPath);
				// Subfolders are queued even when this folder is only an ancestor of a selected
				// folder. That lets the crawl reach selections nested below it.
				crawlingState.AddDirectoriesForCrawling(subDirs, false, forceAdd);

                // Files are queued only from folders that are themselves selected, or when the add
                // is forced.
                if (forceAdd || FilesToBackupSelectionPolicy.IsFolderToBackup(this.queueManager.Config.FoldersToBackup, FilesToBackupSelectionPolicy.ExcludeFolders_Working, path))
				{

	                string[] files = System.IO.Directory.GetFiles(formattedPath);
	                foreach (string file in files)
	                {
	                    CheckPauseOrAbort();
	                    queueManager.DoAddFile(file, forceAdd);
	                }
                }
            }
            catch (System.IO.FileNotFoundException)
            {//Do nothing
            }
            catch (UnauthorizedAccessException)
            {// Do nothing.
            }
            catch (System.IO.IOException ioex)
            {
                Logger.Instance.log("Insufficient rights to read file" + "\n" + ioex.ToString());
            }

			//Set Last Crawled Time
			crawlingState.MarkDirectoryCrawled(path);
        }

        public void Abort()
        {
            // Set before waking the sleep, so the crawler thread sees it as soon as the sleep
            // returns.
            aborting = true;
            this.abortableSleep.Abort();
            if (crawlerThread == null)
                return;

            // Waits for the crawler thread for at most 10 seconds and then returns whether or not
            // it has finished.
            crawlerThread.Join(10000);
        }

        private MA.Utility.AbortableSleep abortableSleep = new MA.Utility.AbortableSleep();

        private bool TimeToWakeUpCrawler()
        {
            if (forceImmediateStart)
            {
                forceImmediateStart = false;
                return true;
            }


            // 60*60*24*10 = 864000 seconds, which is 10 days between full scans.
            int ScanTimeSeconds = 60 * 60 * 24 * BuildConfiguration.CrawlerRestartIntervalDays;
            int FSJustStartedWaitForSeconds = BuildConfiguration.CrawlerDelayStartAfterProgramStartMinutes * 60 ; //15 Minutes..

            if (BuildConfiguration.DebuggingVeryFastUploading)
            {//For quicker debugging:
                FSJustStartedWaitForSeconds = 25;
                ScanTimeSeconds = 60; 
            }

            TimeSpan timeSpan_LastScanned_and_Now = DateTime.Now.Subtract(Configuration.Instance.BackupStatistics.dateCrawlingLastFinished);
            
            
            TimeSpan timeSpan_TickCountOffset = TimeSpan.FromMilliseconds((uint)System.Environment.TickCount);
            TimeSpan timeSpan_ProgramUpTime = new System.TimeSpan(DateTime.Now.Ticks - TimeOfProgramStartup.Ticks);

            // All three conditions must hold: the last scan is older than the scan interval, and
            // both the program and the system (the tick count) have been up longer than the
            // startup wait.
            if ((timeSpan_LastScanned_and_Now.TotalSeconds > ScanTimeSeconds &&
                timeSpan_ProgramUpTime.TotalSeconds > FSJustStartedWaitForSeconds) &&
                timeSpan_TickCountOffset.TotalSeconds > FSJustStartedWaitForSeconds)//CrawlerStart Delay
            {
                return true;
            }
            return false;
            
        }

        public void AllowToStartNowWithoutWaiting()
        {
            // The default DateTime lies in year 1, so the computed uptime is huge and the startup
            // wait is always satisfied.
            TimeOfProgramStartup = new DateTime();
        }

        public void SetInitialCrawling()
        {
            forceImmediateStart = true;
        }

        /// <summary>
        /// Returns false only when aborting, which stops the Crawl loop. Otherwise it sleeps and
        /// lets the loop poll for work again.
        /// </summary>
        private bool OnCrawlingOver()
        {
            this.isCrawling = false;
            if (aborting)
                return false;

            // A seeded pass has drained the queue, so its finish time is recorded. That time is
            // what the 10-day interval is measured from.
            if (seededCrawlingRunning)
            {
                seededCrawlingRunning = false;
                Configuration.Instance.BackupStatistics.dateCrawlingLastFinished = DateTime.Now;
            }
            else
            {
                if (TimeToWakeUpCrawler())
                {
                    this.SeedCrawler(false);
                    foreach (string folder in Configuration.Instance.FoldersToBackup)
                    {//We have scheduled our crawler initial pass. Now, we will force our crawler
                        //To scan the folders just went under the backup set.
						crawlingState.AddOrUnmarkDirectoryAndDescendants(folder, false);
                    }
				}
            }
            // Sleeps 2 seconds between polls when idle. Abort wakes it early.
            abortableSleep.Sleep(TimeToWaitWhenNothingToDo);
            this.isCrawling = true;
            return true;
        }

        private void SeedCrawler(bool initialSeed)
        {
			UnblockCrawler();
			
			crawlingState.AddDirectoriesForCrawling(Configuration.Instance.FoldersToBackup.ToArray(), initialSeed, false);

			Configuration.Instance.BackupStatistics.dateCrawlingLastStarted = DateTime.Now;
		}


        private void UnblockCrawler()
        {
            this.seededCrawlingRunning = true;
        }

        private void Crawl()
        {
            MA.UI.Localization.InitializeThreadCulture(); //Initialize current thread's culture
            this.isCrawling = true;
            while (true)
            {
                try
                {
                    CheckPauseOrAbort();
                    CrawlFolder();
                }
                catch (AbortCrawlException)
                {
                    if (!OnCrawlingOver())
                        break;
                }
            }
        }

        public void Start()
        {
            // Reset before the thread starts, so an earlier Abort does not cut short the new
            // thread's sleeps.
            abortableSleep.Reset();
            lock (this)
            {
                aborting = false;
            }
            crawlerThread = new Thread(new ThreadStart(Crawl));
            crawlerThread.IsBackground = true;
            crawlerThread.Start();
        }
    }
}
