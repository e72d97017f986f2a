/*
 * Walks the backup queue by index and returns entries not yet marked Prefetched. OnlyDoYouHaveIt
 * always reports true, and OnLaunching waits two seconds before work starts.
 */
using MA.Utility;
namespace MA.Model.Network
{
	/// <summary>
	/// prendi i file dalla coda e li prefetticizza
	/// </summary>
    class FileDispatcherPrefetcher : FileDispatcherBase
    {
        private bool foundAnything = false;
        private long numFilesAtStart = 0;
        private int fileOrder = 5;

        override protected  bool OnlyDoYouHaveIt()
        {
            return true;
        }

        override protected void OnLaunching()
        {
            abortableSleep.Sleep(2000);
        }

        override protected BackupFileInfo GetNextFile()
        {
            while (!suspended)
            {
	            long newNumFilesAtStart = BackupQueueManager.Instance.QueueSize;

	            // With fileOrder 5 and a queue of 3, the index resets to 0 and the loop sleeps in
	            // ten-second steps until the queue holds at least 4 entries or suspended is set.
	            if (fileOrder >= newNumFilesAtStart)
	            {
	                foundAnything = false;

	                fileOrder = 0;// ricomincia da capo
	                numFilesAtStart = newNumFilesAtStart;

	                // aspetta quando siamo tutti fermi, aspetta che la queue si espanda
	                while (!suspended && BackupQueueManager.Instance.QueueSize <= newNumFilesAtStart)
	                {
	                    abortableSleep.Sleep(10000);
	                }
	            }

	            BackupFileInfo fileInfo = BackupQueueManager.Instance.GetNextFileToDispatch(fileOrder);
	            // The index advances before the check, so a prefetched entry is passed over on the
	            // next loop and a null result is returned as is.
	            fileOrder++;

	            if (fileInfo != null)
	            {
	                // già prefetchato, passa al successivo
	                if (fileInfo.Prefetched)
	                    continue;

	                foundAnything = true;
	            }

	            return fileInfo;
            }

            // Reached only once suspended is set.
            return null;
        }
    }
}
