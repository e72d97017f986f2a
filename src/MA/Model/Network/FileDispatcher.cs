/*
 * Full-send dispatcher: OnlyDoYouHaveIt is false, and each file comes from the queue's
 * next-to-dispatch call.
 */
using MA.Utility;

namespace MA.Model.Network
{
    internal class FileDispatcher : FileDispatcherBase
    {
        protected override bool OnlyDoYouHaveIt()
        {
            return false;
        }
        protected override BackupFileInfo GetNextFile()
        {
            return BackupQueueManager.Instance.GetNextFileToDispatch(abortableSleep);
        }
    }
}
