/*
 * Scores how urgently one file needs backing up, from its path, extension, modification and backup
 * times, backup count and size. GetScore adds five partial scores, then multiplies the sum by 0.9
 * once for each time the configuration lists the file's extension as lowered. A file not counted
 * as backed up in the current cycle gets the flat 1000 offset from GetLastBackupScore.
 * IsScoreBackedUp reads any score below that offset as backed up. Extension weights come from a
 * static table that the static constructor fills once.
 */
using System;
using System.Collections.Generic;

namespace MA
{
    public class BackupPriorityMetric
    {
        string path;
        string extension;
        string pathLower;
        private DateTime lastModified;
        DateTime lastBackup;
        /// <summary>
        /// Applied once per lowering, so an extension lowered twice keeps 0.81 of its score.
        /// </summary>
        public const double UserLowereredScoreFactor = 0.9;
        int NumOfBackups;
        long fileSize;
        const long BigFileThreshold = 10 * 1024 * 1024;
        /// <summary>
        /// Backups made at or before this moment do not count toward IsBackedUp.
        /// </summary>
        DateTime dateOfLastBackupCycleStart;

        public BackupPriorityMetric(string path, DateTime lastModified, DateTime lastBackup, int NumOfBackups,
            DateTime dateOfLastBackupCycleStart, long fileSize)
        {
            this.path = path;
            // Lowercased once so that the substring tests in GetPathScore and the extension lookup
            // ignore case; the extension keeps its leading dot.
            this.pathLower = path.ToLower();
            this.extension = System.IO.Path.GetExtension(this.pathLower);
            this.lastModified = lastModified;
            this.lastBackup = lastBackup;
            this.NumOfBackups = NumOfBackups;
            this.fileSize = fileSize;
            this.dateOfLastBackupCycleStart = dateOfLastBackupCycleStart;
        }

        static double BackupScoreOffset = 1000;

        static BackupPriorityMetric()
        {
            CookExtensionScores();
        }

        public double GetScore()
        {
            // AgeFactorFromSeconds lies in (0, 1], so this term is at most 10.
            double lastModifiedScore = 10 * GetLastModifiedScore();
            double scoreByExtension = GetScoreByExtension();
            double lastBackupScore = GetLastBackupScore();
            double pathScore = GetPathScore();
            double fileSizeFactor = GetFileSizeFactor();

            // For example, a file in the Documents class that is not yet backed up, was modified a
            // day ago and is about 1 MiB scores 10 × 0.2 + 15 + 1000 + 1 + 0.9 ≈ 1019.
            double finalScore = lastModifiedScore + scoreByExtension + lastBackupScore + pathScore + fileSizeFactor;

            int timesLowered = 0;

            // Extensions missing from the table, or with a count of zero or less, leave the score
            // unchanged.
            if (Configuration.Instance.ExtensionsLowered.TryGetValue(this.extension, out timesLowered))
            {
                for (int i = 0; i < timesLowered; i++)
                    finalScore *= UserLowereredScoreFactor;
            }

            return finalScore;
        }

        public static bool IsScoreBackedUp(double score)
        {
            return score < BackupScoreOffset;
        }

        // Cache and temporary folders get the lowest path score.
        private double GetPathScore()
        {
            double pathScore = 1;
            // These are plain substring tests, so any path containing these letters, such as a
            // templates folder, also scores 0.
            if (this.pathLower.Contains("cache") || this.pathLower.Contains("temp") || this.pathLower.Contains("tmp"))
            {
                pathScore = 0;
            }

            return pathScore;
        }

        private double AgeFactorFromSecondsInverse(long deltaSeconds)
        {
            // Rises from 0 for a zero age toward 1 as the age grows.
            return 1 - AgeFactorFromSeconds(deltaSeconds);
        }

        private double AgeFactorFromSeconds(long deltaSeconds)
        {
            // Timestamps in the future score the same as age zero.
            if (deltaSeconds < 0)
                return 1;

            // Decays slowly: 0 s gives 1, 90 s gives 1/log10(100) = 0.5, and one day (86400 s)
            // gives about 0.2.
            return 1.0 / Math.Log10(10.0 + deltaSeconds);
        }

        private double GetLastModifiedScore()
        {
            // Ignore modification date if the file was backed up after modification
            if (this.IsBackedUp())
                return 0.0;

            // Ticks become whole seconds, and any fraction is truncated.
            long ticksDelta = DateTime.Now.Ticks - this.lastModified.Ticks;
            long deltaSeconds = ticksDelta / TimeSpan.TicksPerSecond;
            return AgeFactorFromSeconds(deltaSeconds);
        }

        public static bool AreBackupsEnough(int num)
        {
            // The count must be more than five; exactly five backups is not enough.
            return num > 5;
        }

        public bool EnoughBackups()
        {
            return AreBackupsEnough(this.NumOfBackups);
        }

        private bool IsBackedUp()
        {
            // Requires both a backup later than the cycle start and more than five backups.
            return this.lastBackup.Ticks > this.dateOfLastBackupCycleStart.Ticks && this.EnoughBackups();
        }

        private double GetLastBackupScore()
        {
            // A backed-up file scores only the inverse age, which stays under 1, so the longer it
            // has been since its last backup the higher it ranks. Every other file gets the 1000
            // offset.
            if (this.IsBackedUp())
            {
                long ticksDelta = DateTime.Now.Ticks - this.lastBackup.Ticks;
                long deltaSeconds = ticksDelta / TimeSpan.TicksPerSecond;
                // The clamp keeps the inverse factor at least 1 - 1/log10(11) ≈ 0.04, even for a
                // backup in the same second or one with a future timestamp.
                deltaSeconds = Math.Max(deltaSeconds, 1);
                return AgeFactorFromSecondsInverse(deltaSeconds);
            }
            else
                return BackupScoreOffset;
        }

        /// <summary>
        /// Weight for each detailed file class, filled by CookExtensionScores before any instance
        /// can score.
        /// </summary>
        static private Dictionary<Model.FileClassDetailed, double> SetsScores;
        private static void CookExtensionScores()
        {
            SetsScores = new Dictionary<Model.FileClassDetailed, double>();

            SetsScores[Model.FileClassDetailed.Documents] = 2.5;
            SetsScores[Model.FileClassDetailed.CommonDocs] = 2.4;
            SetsScores[Model.FileClassDetailed.Programs] = 0.7;
            SetsScores[Model.FileClassDetailed.Audio] = 0.6;
            SetsScores[Model.FileClassDetailed.Pictures] = 0.6;
            SetsScores[Model.FileClassDetailed.Video] = 0.5;
            SetsScores[Model.FileClassDetailed.Games] = 0.5;
            SetsScores[Model.FileClassDetailed.Compressed] = 0.5;
            SetsScores[Model.FileClassDetailed.Backups] = 0.5;
            SetsScores[Model.FileClassDetailed.Torrents] = 0.8;
            SetsScores[Model.FileClassDetailed.Other] = -0.5;
            // After the ×6 multiplier in GetScoreByExtension this becomes -120, far below every
            // other weight.
            SetsScores[Model.FileClassDetailed.BackupDisabled] = -20;

            // The file types of BackupFileClasses score as the set they belong to.
            SetsScores[Model.FileClassDetailed.POWERPOINT] = SetsScores[Model.FileClassDetailed.Documents];
            SetsScores[Model.FileClassDetailed.WORDPROCESSOR] = SetsScores[Model.FileClassDetailed.Documents];
            SetsScores[Model.FileClassDetailed.TEXTFILE] = SetsScores[Model.FileClassDetailed.CommonDocs];
            SetsScores[Model.FileClassDetailed.PICTUREFILE] = SetsScores[Model.FileClassDetailed.Pictures];
            SetsScores[Model.FileClassDetailed.PICTUREWORKFILE] = SetsScores[Model.FileClassDetailed.Pictures];
            SetsScores[Model.FileClassDetailed.CARTOON] = SetsScores[Model.FileClassDetailed.Pictures];
            SetsScores[Model.FileClassDetailed.MOVIEFILE] = SetsScores[Model.FileClassDetailed.Video];
            SetsScores[Model.FileClassDetailed.MUSICFILE] = SetsScores[Model.FileClassDetailed.Audio];
            SetsScores[Model.FileClassDetailed.MUSIC_WORKFILE] = SetsScores[Model.FileClassDetailed.Audio];
            SetsScores[Model.FileClassDetailed.SCRIPTFILE] = SetsScores[Model.FileClassDetailed.Programs];
            SetsScores[Model.FileClassDetailed.BINARY_STUFF] = SetsScores[Model.FileClassDetailed.Programs];
            SetsScores[Model.FileClassDetailed.WINDOWSLINK] = SetsScores[Model.FileClassDetailed.Other];
        }

        // A magic number multiplier. We want to spread scores in as much sense as possible.
        const int mMagicNumber = 6;

        private double GetScoreByExtension()
        {
            // Extensions without a class score 0, which is above the -3 that Other yields.
            if (!Model.BackupFileClasses.FilesExtensionsClasses.ContainsKey(this.extension))
                return 0.0;

            // Documents, for example, give 6 × 2.5 = 15.
            return mMagicNumber * SetsScores[Model.BackupFileClasses.FilesExtensionsClasses[extension].FileClassDetailed];
        }

        private double GetFileSizeFactor()
        {
            if (this.fileSize > BigFileThreshold)
                return 1.0;

            if (this.fileSize < 50)
                return 0;

            // Between 50 bytes and 10 MiB the factor falls linearly from nearly 1 toward 0, so 5
            // MiB gives 0.5. Above 10 MiB it is 1.0 again.
            double normalizedSize = 1.0 - ((this.fileSize + 0.0) / BigFileThreshold);
            return 1.0 * normalizedSize;
        }
    }
}
