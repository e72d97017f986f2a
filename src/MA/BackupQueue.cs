/*
 * Wraps a priority container, created as a QueueContainerTree, forwarding most queries and changes
 * to it while adding change notifications and persistence. Add and Update pass through
 * OnItemAdded, which clears notifiedQueueEmpty, and then raise OnUpdatedItem with the item's path.
 * Remove and RemoveDirectory raise OnQueueEmpty when the count reaches zero, at most once until an
 * item arrives again. PushAtTheEnd recomputes a score through BackupPriorityMetric before handing
 * the item to Update. CycleTo locks two queues' containers and moves items from this one to the
 * other, rescoring them on the way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MA.Model;
using MELRONIX.Model;
using System.IO;

namespace MA
{
    // class implementing a priority queue
    // the top-most item is the one with the highest score
    class BackupQueue
    {
        #region Construction
        #region State
        /// <summary>
        /// Protected so the signalled subclass can reach it directly; CycleTo also reaches another
        /// instance's container through this field.
        /// </summary>
        protected IQueueContainer queueContainer;
        #endregion

        #region Constructor
        public BackupQueue()
        {
            queueContainer = new QueueContainerTree();
        }
        #endregion

        #endregion

        #region Public Interface

        public void Deserialize(string sourceFile, int version)
        {
            queueContainer.DeSerialize(sourceFile, version);
        }

        public void Serialize(string filename, bool noUIPrompts)
        {
            try
            {
                // Serialize to a temporary file first and then replace
                // the original file with the temporary one.
                // this is in favor of serilizer's stability.
                string tempFile = Path.GetTempFileName();
                // Only IOException is caught; if the container throws it here, the target file has
                // not yet been touched.
                queueContainer.Serialize(tempFile);

                // if exception was thrown no files were swapped
                // otherwise switch
                if (File.Exists(filename))
                {
                    // The two-argument File.Move throws when the destination exists, so the old
                    // file is deleted first.
                    File.Delete(filename);
                }
                File.Move(tempFile, filename);
            }
            catch (System.IO.IOException e)
            {
                // With noUIPrompts set, the error goes to ErrorHandling; otherwise it is only
                // written to the log.
                if (noUIPrompts)
                {
                    ErrorHandling.Instance.ReportError(e);
                }
                else
                {
                    Logger.Instance.log("Error serializing backup queue: " + e.ToString());
                }
            }
        }

        public long ItemsCount { get { 
            return queueContainer.Count;
        } }

		public long GetItemsCount(FileClass fileClass)
		{
			return queueContainer.GetCount(fileClass);
		}

		public long GetNumItemsBackedUp(FileClass fileClass)
		{
			return queueContainer.GetNumItemsBackedUp(fileClass);
		}

        public void RemoveDirectory(string path)
        { 
            queueContainer.RemoveDirectory(path);
            // Checked after the removal, so emptying the queue this way fires OnQueueEmpty,
            // subject to the once-only flag in NotifyOnQueueEmpty.
            if (ItemsCount == 0)
            {
                NotifyOnQueueEmpty();
            } 
        }

        public void Remove(string filename)
        {
            queueContainer.Remove(filename);
            if (ItemsCount == 0)
            {
                NotifyOnQueueEmpty();
            }

			// Raised on every call, including when the removal emptied the queue.
			if(OnUpdatedItem!=null)
				OnUpdatedItem(filename);
        }

        public long GetTotalSize()
        {
            return queueContainer.GetTotalSize();
        }

        public void PushAtTheEnd(BackupFileInfo backupInfo, bool markSuccess)
        {
            // Stamping lastBackup first means the metric below scores the item using the new
            // backup time.
            if (markSuccess)
			    backupInfo.lastBackup = DateTime.Now;

            try
            {
                // The fifth argument here is the configured backup start date, whereas CycleTo
                // passes the item's timeOfLastFailure in that position.
                BackupPriorityMetric metric = new BackupPriorityMetric(backupInfo.path, backupInfo.lastModified, backupInfo.lastBackup,
                    backupInfo.NumOfBackups, Configuration.Instance.BackupStatistics.DateBackupStart,
                    backupInfo.size);
			   
                backupInfo.score = metric.GetScore();
            }
            catch (FileNotFoundException fne)
            {
                // File was moved or deleted.
                Logger.Instance.log("File was moved while I was checking file info" + fne.ToString());

                // user can move files at hight frequency and also we scan the file to create
                // a backupInfo. in some cases it is possible there is a file that does not exits
                // we need to change the flow to assume all this. for now we will do a simplistic 
                // solution
            }

            // Runs even after FileNotFoundException, so the item is stored again with its previous
            // score.
            Update(backupInfo);
        }


        /// <summary>
        /// Hook run after every Add and Update; clearing the flag lets the next transition to empty
        /// notify again, and the subclass override adds a wake-up signal.
        /// </summary>
        protected virtual void OnItemAdded() {
			notifiedQueueEmpty = false; 
        }

        public string GetDebugDump()
        {
            StringBuilder sb = new StringBuilder("Backup Queue Dump:\r\n");
            int i = 0;
            foreach (BackupFileInfo fi in queueContainer.Items)
            {
                // Produces one line per item in the container's Items order, e.g. "0:
                // C:\a.txt=12.5".
                sb.AppendLine(i.ToString() + ": " + fi.path + "=" + fi.score.ToString());
                ++i;
            }
            return sb.ToString();
        }

        public long GetFileQueuePosition(string path)
        {
            return queueContainer.GetFileQueuePosition(path);
        }

		public BackupFileInfo Contains(string path)
		{
			return queueContainer.Contains(path);
		}

        public void Add(BackupFileInfo fileInfo)
        {
			notifiedQueueEmpty = false; 

            queueContainer.Add(fileInfo);

            OnItemAdded();

			if(OnUpdatedItem!=null)
				OnUpdatedItem(fileInfo.path);
        }

		public void Update(BackupFileInfo backupInfo)
		{
            // Replace is used rather than Add, so an item whose path is already queued is updated
            // in place by the container.
            queueContainer.Replace(backupInfo);

			OnItemAdded();

			if(OnUpdatedItem!=null)
				OnUpdatedItem(backupInfo.path);
		}

        #region Events
        public delegate void OnQueueEmtpyDelegate();
        public event OnQueueEmtpyDelegate OnQueueEmpty;

        public delegate void OnUpdatedItemDelegate(string path);
        public event OnUpdatedItemDelegate OnUpdatedItem;
        #endregion

        #region Queue Events Notifications
        protected void NotifyOnQueueEmpty()
        {
            if (notifiedQueueEmpty)
                return;

            // Set before invoking handlers, so a handler that empties the queue again gets no
            // second notification.
            notifiedQueueEmpty = true;

            if (OnQueueEmpty != null)
            {
                OnQueueEmpty();
            }
        }
        /// <summary>
        /// True while an empty notification is outstanding; cleared by Add and OnItemAdded, and
        /// recomputed by CycleTo.
        /// </summary>
        private bool notifiedQueueEmpty;
        #endregion

        public List<BackupStatus> GetFailuresReport()
        {
            List<BackupStatus> failedList = new List<BackupStatus>();
            foreach (BackupFileInfo fileInfo in queueContainer.Items)
            {
                // Items are only reported, not removed; see GetAndRemovePermanentFailures for the
                // removing variant.
                if (EventLogResultCode.IsResultCodeError(fileInfo.lastResultCode))
                {
                    failedList.Add(BackupStatus.FromFileInfo(fileInfo));
                }
            }

            return failedList;

        }

        public void AllExtensionsMultiplyScore(string extension, double factor)
        {
            queueContainer.AllExtensionsMultiplyScore(extension, factor);
        }

        public void ResetFailures()
        {
            queueContainer.ResetFailures();
        }

        public List<BackupFileInfo> GetAndRemovePermanentFailures(bool includeExcludedFiles)
        {
            List<BackupFileInfo> list = new List<BackupFileInfo>();
            foreach (BackupFileInfo fileInfo in queueContainer.Items)
            {
                if (EventLogResultCode.IsResultCodeError(fileInfo.lastResultCode) ||
                    (includeExcludedFiles && fileInfo.ExcludeFromBackup))
                {
                    // Returned items have their exclusion cleared, so a caller that re-adds them
                    // queues them as ordinary files.
                    fileInfo.ExcludeFromBackup = false;
                    list.Add(fileInfo);
                }
            }

            // after gathering the files from the queue outside the loop
            // we can remove them one by one
            foreach (BackupFileInfo fileInfo in list)
            {
                // These removals bypass Remove, so neither OnUpdatedItem nor OnQueueEmpty is
                // raised.
                queueContainer.Remove(fileInfo.path);
            }

            return list;
        }



        /// <summary>
        /// Unlike Add, this neither clears the empty flag nor raises OnUpdatedItem, so listeners
        /// and a waiting poller are not told.
        /// </summary>
        public void AddRange(List<BackupFileInfo> fileInfo)
        {
            foreach (BackupFileInfo file in fileInfo)
            {
                queueContainer.Add(file);
            }
        }

        public bool CycleTo(BackupQueue theOther)
        {
            try
            {
                queueContainer.AcquireLock();
                // Locks are taken this-then-other and released in reverse order in the finally
                // block.
                theOther.queueContainer.AcquireLock();

                queueContainer.CyclesFilesTo(theOther.queueContainer, delegate(string path, BackupFileInfo fileInfo)
                {
                    return new BackupPriorityMetric(path, fileInfo.lastModified,
                        fileInfo.lastBackup, fileInfo.NumOfBackups, fileInfo.timeOfLastFailure, fileInfo.size).GetScore();
                });

                // Each flag is set when that queue is empty, so a queue left empty by the move
                // will not raise OnQueueEmpty until an item is added.
                notifiedQueueEmpty = (this.ItemsCount == 0);
                theOther.notifiedQueueEmpty = (theOther.ItemsCount == 0);
                // True when the destination ended up with at least one item.
                return theOther.ItemsCount > 0;
            }
            finally
            {
                theOther.queueContainer.ReleaseLock();
                queueContainer.ReleaseLock();
            }
        }

        public void ValidateAllFiles(FileValidatorDelegate validator)
        {
            queueContainer.ValidateAllFiles(validator);
        }


        private static ComputeScore computeScore = null;

        public long NumItemsBackedUp
        {
            get { return queueContainer.NumItemsBackedUp; }
        }

        /// <summary>
        /// Clears directly in the container without raising OnQueueEmpty or OnUpdatedItem.
        /// </summary>
        public void Clear()
        {
            queueContainer.Clear();
        }
        #endregion
    }    
}
