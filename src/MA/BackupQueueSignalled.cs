/*
 * Adds blocking retrieval for a consumer: PollTopOfStackByScore loops until an item exists or
 * aborting is set. On each empty pass it raises the empty notification and waits up to a second on
 * an auto-reset event. OnItemAdded sets that event, so an Add or Update wakes the poller early.
 */
using System;
using System.Threading;
using MA.Model;

namespace MA
{
	class BackupQueueSignalled : BackupQueue
    {
        private EventWaitHandle emptyQueueWaitEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
        bool aborting;

        public ICrawlingState CrawlerState { get {
            return (ICrawlingState)queueContainer;
        } }

        /// <summary>
        /// Only sets the flag; a poller sees it on its next pass, which comes within about a
        /// second.
        /// </summary>
        public void SuspendQueueAndUnblockPolling(bool aborting)
        {
            this.aborting = aborting;            
        }

		public BackupFileInfo GetTopOfStackByScore()
		{
			// Guarded so an empty container yields null instead of calling GetTop.
			if (ItemsCount > 0)
				return queueContainer.GetTop();
			else
				return null;
		}

		public BackupFileInfo GetBottomOfStackByScore()
		{
			if (ItemsCount > 0)
				return queueContainer.GetBottom();
			else
				return null;
		}

		public BackupFileInfo GetItemByOrder(int orderFromTop)
		{
			return queueContainer.GetItemByOrder(orderFromTop);
		}

		public BackupFileInfo PollTopOfStackByScore()
		{
			BackupFileInfo fileInfo;
			while (true)
			{
				try
				{
					if (aborting)
					{
						fileInfo = null;
						break;
					}

					if (ItemsCount > 0)
					{
						fileInfo = queueContainer.GetTop();
						break;
					}


					NotifyOnQueueEmpty();
				}
				catch (System.Exception e)
				{
					Logger.Instance.log("Error fetching next file to backup" + e.ToString());
					fileInfo = null;
					break;
				}

				// AutoReset means one Set releases a single wait; the one-second timeout bounds
				// how long a missed signal or abort can go unnoticed.
				emptyQueueWaitEvent.WaitOne(1000, false);
			}
			return fileInfo;
		}


        #region Overrides
		protected override void OnItemAdded()
		{
			base.OnItemAdded();
			emptyQueueWaitEvent.Set();
		}
		#endregion

    }       
}
