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
        /// <summary>
        /// Size and modification time are the same for every file, so only the score sets the
        /// order.
        /// </summary>
        static BackupFileInfo File(string path, double score)
        {
            return new BackupFileInfo { path = path, score = score, size = 10, lastModified = DateTime.Now };
        }

        [Fact]
        public void QueueGivesFilesByScoreDropsARemovedFolderAndSurvivesSerialization()
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            // The paths are built with the platform separator, so RemoveDirectory's folder match
            // works on any OS.
            string a = sep + "data" + sep + "a", b = sep + "data" + sep + "b";
            BackupQueueSignalled queue = new BackupQueueSignalled();
            queue.Add(File(a + sep + "low.txt", 1));
            queue.Add(File(b + sep + "high.doc", 30));
            queue.Add(File(a + sep + "middle.jpg", 12));

            // Scores 30, 12 and 1 give the top, the item at order 1 and the bottom.
            Assert.Equal(b + sep + "high.doc", queue.GetTopOfStackByScore().path);
            Assert.Equal(a + sep + "middle.jpg", queue.GetItemByOrder(1).path);
            Assert.Equal(a + sep + "low.txt", queue.GetBottomOfStackByScore().path);

            string saved = Path.GetTempFileName();
            queue.Serialize(saved, false);
            BackupQueueSignalled loaded = new BackupQueueSignalled();
            loaded.Deserialize(saved, 0);
            System.IO.File.Delete(saved);
            // The debug dumps match only if every item and its order came back through the file.
            Assert.Equal(queue.GetDebugDump(), loaded.GetDebugDump());
            // Documents counts low.txt and high.doc; Media counts middle.jpg.
            Assert.Equal(2, loaded.GetItemsCount(FileClass.Documents));
            Assert.Equal(1, loaded.GetItemsCount(FileClass.Media));

            // Both files under a are dropped, so 3 items become 1.
            loaded.RemoveDirectory(a);
            Assert.Equal(1, loaded.ItemsCount);
            Assert.Equal(b + sep + "high.doc", loaded.GetTopOfStackByScore().path);
            Assert.Null(loaded.Contains(a + sep + "low.txt"));
        }

        [Fact]
        public void PermanentFailuresLeaveExcludedFilesQueuedUnlessAskedFor()
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            string failedPath = sep + "data" + sep + "failed.doc", excludedPath = sep + "data" + sep + "excluded.doc";
            BackupQueueSignalled queue = new BackupQueueSignalled();
            BackupFileInfo failed = File(failedPath, 5);
            failed.lastResultCode = ResultCode.ErrNetTransfer;
            BackupFileInfo excluded = File(excludedPath, 3);
            excluded.ExcludeFromBackup = true;
            queue.Add(failed);
            queue.Add(excluded);

            // Passing false returns only the failed file and leaves the excluded one queued.
            // Passing true returns the excluded one too.
            Assert.Equal(failedPath, Assert.Single(queue.GetAndRemovePermanentFailures(false)).path);
            Assert.NotNull(queue.Contains(excludedPath));
            Assert.Equal(excludedPath, Assert.Single(queue.GetAndRemovePermanentFailures(true)).path);
        }

        [Fact]
        public void RecentlyChangedDocumentScoresAboveAnOldPicture()
        {
            // A default DateTime stands for a time that never happened.
            DateTime never = new DateTime();
            // The document was modified 5 minutes ago and the picture 3 years ago; all other
            // inputs are equal.
            double document = new BackupPriorityMetric("/home/u/report.doc", DateTime.Now.AddMinutes(-5), never, 0, never, 20000).GetScore();
            double picture = new BackupPriorityMetric("/home/u/holiday.jpg", DateTime.Now.AddYears(-3), never, 0, never, 20000).GetScore();
            Assert.True(document > picture, document + " <= " + picture);
            // A score just computed for an unsent file must not read as backed up.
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
            Directory.CreateDirectory(Path.Combine(root, "WReports"));
            System.IO.File.WriteAllText(Path.Combine(root, "WReports", "letter.doc"), "letter");
            Configuration.Instance.FoldersToBackup = new BackupFoldersMap { root };
            Configuration.Instance.ExcludeFolders = new BackupFoldersMap { Path.Combine(root, "private") };
            // The policy reads the excluded folders from this static setup, so it must run after
            // the configuration is set.
            FilesToBackupSelectionPolicy.SetupExcludedFolders();

            FilesToBackupSelectionPolicy policy = new FilesToBackupSelectionPolicy();
            Assert.True(policy.IsToBackup(Path.Combine(root, "kept.txt")));
            Assert.False(policy.IsToBackup(Path.Combine(root, "private", "skipped.txt")));
            Assert.False(policy.IsToBackup(Path.Combine(root, "scratch.tmp")));
            Assert.True(policy.IsToBackup(Path.Combine(root, "WReports", "letter.doc")));
        }

        [Fact]
        public void PathRulesKeepTheNetworkPrefixAndASeparatorBoundary()
        {
            // The doubled separator collapses, but the leading \\ of a network path stays.
            Assert.Equal(@"\\server\share\folder", FileSystemUtils.StandardizePath(@"\\server\share\\folder"));
            string data = Path.Combine(TestFolders.Root, "data");
            Assert.True(FileSystemUtils.IsPathInsideFolderOrSame(data, data));
            Assert.True(FileSystemUtils.IsPathInsideFolderOrSame(Path.Combine(data, "a.doc"), data));
            // data + "base" starts with the same characters but is a sibling folder. Inclusion
            // needs a separator boundary.
            Assert.False(FileSystemUtils.IsPathInsideFolderOrSame(data + "base", data));
        }

        public class Holder : MA.Utility.ClonableObject
        {
            public string name;
            public List<Holder> children = new List<Holder>();
            public Dictionary<string, Holder> byName = new Dictionary<string, Holder>();
        }

        /// <summary>
        /// A null text, and a list and a dictionary that are not cloneable themselves, holding
        /// cloneable items: the copy has collections and items of its own.
        /// </summary>
        [Fact]
        public void CloneCopiesNullsAndCollectionsOfItsOwn()
        {
            Holder source = new Holder();
            source.children.Add(new Holder { name = "child" });
            source.byName["value"] = new Holder { name = "value" };

            Holder copy = (Holder)source.Clone();
            Assert.Null(copy.name);
            Assert.NotSame(source.children, copy.children);
            Assert.NotSame(source.children[0], copy.children[0]);
            Assert.Equal("child", copy.children[0].name);
            Assert.NotSame(source.byName, copy.byName);
            Assert.NotSame(source.byName["value"], copy.byName["value"]);
            Assert.Equal("value", copy.byName["value"].name);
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
