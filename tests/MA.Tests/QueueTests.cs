using System;
using System.Collections.Generic;
using System.IO;
using MA;
using MA.Model;
using Xunit;

namespace MA.Tests
{
    public class QueueTests
    {
        static BackupFileInfo File(string path, double score)
        {
            return new BackupFileInfo { path = path, score = score, size = 10, lastModified = DateTime.Now };
        }

        [Fact]
        public void QueueGivesFilesByScoreDropsARemovedFolderAndSurvivesSerialization()
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            string a = sep + "data" + sep + "a", b = sep + "data" + sep + "b";
            BackupQueueSignalled queue = new BackupQueueSignalled();
            queue.Add(File(a + sep + "low.txt", 1));
            queue.Add(File(b + sep + "high.doc", 30));
            queue.Add(File(a + sep + "middle.jpg", 12));

            Assert.Equal(b + sep + "high.doc", queue.GetTopOfStackByScore().path);
            Assert.Equal(a + sep + "middle.jpg", queue.GetItemByOrder(1).path);
            Assert.Equal(a + sep + "low.txt", queue.GetBottomOfStackByScore().path);

            string saved = Path.GetTempFileName();
            queue.Serialize(saved, false);
            BackupQueueSignalled loaded = new BackupQueueSignalled();
            loaded.Deserialize(saved, 0);
            System.IO.File.Delete(saved);
            Assert.Equal(queue.GetDebugDump(), loaded.GetDebugDump());
            Assert.Equal(2, loaded.GetItemsCount(FileClass.Documents));
            Assert.Equal(1, loaded.GetItemsCount(FileClass.Media));

            loaded.RemoveDirectory(a);
            Assert.Equal(1, loaded.ItemsCount);
            Assert.Equal(b + sep + "high.doc", loaded.GetTopOfStackByScore().path);
            Assert.Null(loaded.Contains(a + sep + "low.txt"));
        }

        [Fact]
        public void RecentlyChangedDocumentScoresAboveAnOldPicture()
        {
            DateTime never = new DateTime();
            double document = new BackupPriorityMetric("/home/u/report.doc", DateTime.Now.AddMinutes(-5), never, 0, never, 20000).GetScore();
            double picture = new BackupPriorityMetric("/home/u/holiday.jpg", DateTime.Now.AddYears(-3), never, 0, never, 20000).GetScore();
            Assert.True(document > picture, document + " <= " + picture);
            Assert.False(BackupPriorityMetric.IsScoreBackedUp(document));
        }

        [Fact]
        public void SelectionTakesAChosenFolderAndNotAnExcludedSubfolder()
        {
            string root = Path.Combine(TestFolders.Root, "selection");
            Directory.CreateDirectory(Path.Combine(root, "private"));
            System.IO.File.WriteAllText(Path.Combine(root, "kept.txt"), "kept");
            System.IO.File.WriteAllText(Path.Combine(root, "private", "skipped.txt"), "skipped");
            System.IO.File.WriteAllText(Path.Combine(root, "scratch.tmp"), "temporary");
            Configuration.Instance.FoldersToBackup = new BackupFoldersMap { root };
            Configuration.Instance.ExcludeFolders = new BackupFoldersMap { Path.Combine(root, "private") };
            FilesToBackupSelectionPolicy.SetupExcludedFolders();

            FilesToBackupSelectionPolicy policy = new FilesToBackupSelectionPolicy();
            Assert.True(policy.IsToBackup(Path.Combine(root, "kept.txt")));
            Assert.False(policy.IsToBackup(Path.Combine(root, "private", "skipped.txt")));
            Assert.False(policy.IsToBackup(Path.Combine(root, "scratch.tmp")));
        }

        [Fact]
        public void ParseResponseReadsKnownKeysAndSkipsOthers()
        {
            Dictionary<WebserviceRequestPoster.ServerResponseParameter, string> reply =
                WebserviceRequestPoster.ParseResponse("resp=2\nhello=world\nerror_type=password_not_valid\nsegsize=65536");
            Assert.Equal(3, reply.Count);
            Assert.Equal("2", reply[WebserviceRequestPoster.ServerResponseParameter.Response]);
            Assert.Equal("password_not_valid", reply[WebserviceRequestPoster.ServerResponseParameter.UserAuthAccountErrorCode]);
            Assert.Equal("65536", reply[WebserviceRequestPoster.ServerResponseParameter.SegmentSize]);
        }
    }
}
