using System;
using System.IO;
using MA.Model;
using MA.Model.Network;
using Xunit;

namespace MA.Tests
{
    [Collection("Program")]
    public class UploadTests
    {
        /// <summary>
        /// Each file gets its own fresh folder and random content, so no earlier upload of the same
        /// name or bytes carries over.
        /// </summary>
        static string MakeFile(string name, int size)
        {
            string path = Path.Combine(TestFolders.Fresh("upload-" + Path.GetFileNameWithoutExtension(name)), name);
            byte[] bytes = new byte[size];
            new Random().NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        static void LogIn(string user, string password)
        {
            // The account is registered with StandIn before the local credentials, so the first
            // request can authenticate.
            StandIn.Post("/_test/account", "un=" + user + "&pw=" + password);
            Configuration.Instance.UserName = user;
            Configuration.Instance.PassWord = password;
        }

        [Fact]
        public void FileUploadsWholeAcrossSegmentsThenIsRecognisedWithoutTransfer()
        {
            LogIn("uploader", "secret");
            // 300 * 1024 + 7 = 307207 bytes, which the assertion below expects to go out as 5
            // segments.
            string path = MakeFile("big.doc", 300 * 1024 + 7);
            // The statistics counters add up across tests, so only the change is checked.
            long segmentsBefore = Configuration.Instance.BackupStatistics.numSegmentsPhysicallySent;

            FileSender sender = new FileSender();
            Assert.True(sender.BackupFile(new BackupFileInfo { path = path }), sender.LastErrorResponse);
            Assert.Equal(ResultCode.Success, sender.resultCode);
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(StandIn.StoredFile("uploader", path)));
            Assert.Equal(5, Configuration.Instance.BackupStatistics.numSegmentsPhysicallySent - segmentsBefore);

            long alreadyBefore = Configuration.Instance.BackupStatistics.numFilesAlreadyHaveit;
            FileSender again = new FileSender();
            // The unchanged file is recognised. numFilesAlreadyHaveit goes up by one and no new
            // segment is sent.
            again.OnlyDoYouHaveIt = true;
            Assert.True(again.BackupFile(new BackupFileInfo { path = path }));
            Assert.Equal(ResultCode.Success, again.resultCode);
            Assert.Equal(alreadyBefore + 1, Configuration.Instance.BackupStatistics.numFilesAlreadyHaveit);
            Assert.Equal(5, Configuration.Instance.BackupStatistics.numSegmentsPhysicallySent - segmentsBefore);

            // After the content changes, the same query gives Async instead of Success.
            File.AppendAllText(path, "changed");
            FileSender prefetcher = new FileSender();
            prefetcher.OnlyDoYouHaveIt = true;
            Assert.True(prefetcher.BackupFile(new BackupFileInfo { path = path }));
            Assert.Equal(ResultCode.Async, prefetcher.resultCode);
        }

        [Fact]
        public void LoginWithAWrongPasswordReportsPasswordNotValid()
        {
            StandIn.Post("/_test/account", "un=loginchecker&pw=right");
            CheckLogin checkLogin = new CheckLogin();
            Assert.Equal(UserAuthError.UserAuthErrorPasswordNotValid, checkLogin.CheckAccountStateBlocking("loginchecker", "wrong"));
            Assert.False(checkLogin.CheckResult);
            Assert.Equal(UserAuthError.UserAuthErrorNoError, new CheckLogin().CheckAccountStateBlocking("loginchecker", "right"));
        }

        [Fact]
        public void RefusalMapsToTheResultCodeAndLevelOfTheErrorPolicy()
        {
            LogIn("refused", "secret");
            // Only the local password is wrong; StandIn still expects "secret".
            Configuration.Instance.PassWord = "not the password";
            string path = MakeFile("refused.txt", 1000);
            BackupFileInfo fileInfo = new BackupFileInfo { path = path, size = 1000 };

            FileSender sender = new FileSender();
            Assert.False(sender.BackupFile(fileInfo));
            Assert.Equal(ResultCode.ErrNetUploadReject_FileNoAuthorUploadError, sender.resultCode);
            Assert.Equal("ErrNetUploadReject_FileNoAuthorUploadError", sender.errorResponseCode);
            int sleep = 0;
            Assert.Equal(ErrorLevel.Failed, new FileErrorPolicy().ProcessBackupError(fileInfo, sender.resultCode, ref sleep, false));

            // Restores the account so later tests can log in.
            LogIn("refused", "secret");
        }
    }
}
