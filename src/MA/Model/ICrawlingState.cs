namespace MA.Model
{
    public delegate bool FileValidatorDelegate(string path);

    public delegate double ComputeScore(string path, BackupFileInfo fileInfo);

    /// <summary>
    /// The folders the crawler still has to visit, kept beside the queued files.
    /// </summary>
    public interface ICrawlingState
    {
        void AddOrUnmarkDirectoryAndDescendants(string directory, bool forceInclusionInBackupBoostScore);
        string GetNextFolderToCrawl(ref bool forceInclusion);
        bool AnyDescendantForced(string directory);
        void RemoveDirectory(string directory);
        void MarkDirectoryCrawled(string dir);
        void AddDirectoriesForCrawling(string[] directories, bool initialSeed, bool forceInclusionInBackupBoostScore);
    }
}
