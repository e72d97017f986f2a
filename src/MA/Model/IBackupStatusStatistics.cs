namespace MA.Model
{
    /// <summary>
    /// The backup's figures, live (BackupStatusStatistics) or as saved with a cycle
    /// (BackupStatusStatisticsStatic).
    /// </summary>
    public interface IBackupStatusStatistics
    {
        long NumFilesBackedUp { get; }
        long NumFilesEverBackedUp { get; }
        long NumFiles { get; }
        long BytesToBackup { get; }
        long BytesBackedUp { get; }
        double CurrentBytesPerSecIntraTransfer { get; }
        double CurrentBytesPerSec { get; }
        string TimeToFinishString { get; }
        string[] BackupFolders { get; }
        string[] ExcludeFolders { get; }
    }
}
