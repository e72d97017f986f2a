using System.Collections.Generic;
using MA.Model;

namespace MA
{
    /// <summary>
    /// Storage of the backup queue: the files by score, their counts and their persistence.
    /// </summary>
    public interface IQueueContainer
    {
        /// <summary>
        /// Count and NumItemsBackedUp cover the whole queue; GetCount and GetNumItemsBackedUp
        /// narrow the same counts to one FileClass.
        /// </summary>
        long Count { get; }
        long NumItemsBackedUp { get; }
        List<BackupFileInfo> Items { get; }
        void DeSerialize(string sourceFile, int version);
        void Serialize(string filename);
        long GetCount(FileClass fileClass);
        long GetNumItemsBackedUp(FileClass fileClass);
        void RemoveDirectory(string path);
        void Remove(string filename);
        long GetTotalSize();
        long GetFileQueuePosition(string path);
        /// <summary>
        /// Returns the queued entry for the path rather than a flag.
        /// </summary>
        BackupFileInfo Contains(string path);
        void Add(BackupFileInfo fileInfo);
        void Replace(BackupFileInfo backupInfo);
        void AllExtensionsMultiplyScore(string extension, double factor);
        void ResetFailures();
        void AcquireLock();
        void ReleaseLock();
        void CyclesFilesTo(IQueueContainer destination, ComputeScore computeScore);
        void ValidateAllFiles(FileValidatorDelegate validator);
        void Clear();
        BackupFileInfo GetTop();
        BackupFileInfo GetBottom();
        BackupFileInfo GetItemByOrder(int orderFromTop);
    }
}
