using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using MA.UI;
using MA.Utility;
using Xunit;

namespace MA.Tests
{
    [Collection("Program")]
    public class ShellTests
    {
        [DllImport("libWmCpyDtav3.so")]
        static extern int WmCpyDta_BaseDefaultMsgId();

        /// <summary>
        /// libc's mmap lets the test choose the address of the COPYDATASTRUCT.
        /// </summary>
        [DllImport("libc")]
        static extern IntPtr mmap(IntPtr address, UIntPtr length, int protection, int flags, int fd, IntPtr offset);

        private const int WM_COPYDATA = 0x004A;
        private const int WM_HOTKEY = 0x0312;
        private ProgramFixture program;

        public ShellTests(ProgramFixture program)
        {
            this.program = program;
            program.OnUI(delegate { program.Controller.Suspend(); });
        }

        /// <summary>
        /// What the shell extension sends: a COPYDATASTRUCT {dwData = message id, cbData, lpData =
        /// UTF-16 "tag\0data\0"}, placed below 2 GB since the window reads lParam as an int.
        /// </summary>
        static Message CopyDataMessage(IntPtr window, string tag, string data)
        {
            // Both tags end in a null character, and UTF-16 takes 2 bytes per character, so cbData
            // covers both terminators.
            byte[] text = Encoding.Unicode.GetBytes(tag + "\0" + data + "\0");
            IntPtr low;
            // Protection 3 is read and write. The flags are private, anonymous and fixed without
            // replacing a mapping. The hint starts at 256 MB and moves up 16 MB at a time until a
            // mapping lands exactly on it, which keeps the address below 2 GB.
            long hint = 0x10000000;
            while ((low = mmap(new IntPtr(hint), new UIntPtr(65536), 3, 0x02 | 0x20 | 0x100000, -1, IntPtr.Zero)).ToInt64() != hint)
                hint += 0x1000000;
            // 64-bit layout: dwData at 0, cbData at 8, and lpData at 16 after padding. The text
            // follows at 64.
            Marshal.WriteInt64(low, 0, WmCpyDta_BaseDefaultMsgId());
            Marshal.WriteInt32(low, 8, text.Length);
            Marshal.WriteIntPtr(low, 16, new IntPtr(low.ToInt64() + 64));
            Marshal.Copy(text, 0, new IntPtr(low.ToInt64() + 64), text.Length);
            return Message.Create(window, WM_COPYDATA, IntPtr.Zero, low);
        }

        static void Deliver(object window, Message message)
        {
            object[] arguments = new object[] { message };
            // WndProc is protected, so it is reached by reflection and runs on the calling thread.
            // The Message is passed in an array because WndProc takes it by ref.
            window.GetType().GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, arguments);
        }

        void SendFromShell(string tag, string path)
        {
            InterprocessMessages window = ProgramFixture.Field<InterprocessMessages>(program.Controller, "interprocessMessages");
            Deliver(window, CopyDataMessage(window.Handle, tag, path));
        }

        [Fact]
        public void SendFileMessageQueuesTheFileToUploadNow()
        {
            string folder = TestFolders.Fresh("shell");
            string path = Path.Combine(folder, "send me.txt");
            File.WriteAllText(path, "send me");
            program.OnUI(delegate { SendFromShell("sendFile", path); });
            // A file sent from the shell goes to the head of the queue and is forced in, even
            // though no chosen folder holds it.
            Assert.Equal(path, BackupQueueManager.Instance.GetNextFileToDispatch(0).path);
            Assert.True(BackupQueueManager.Instance.FindFile(path).ForceInclusion);
        }

        [Fact]
        public void FileInfoOfAFileNotQueuedSaysFileNotInQueue()
        {
            string path = Path.Combine(TestFolders.Fresh("shell-info"), "not queued.txt");
            File.WriteAllText(path, "not queued");
            // fileInfo shows a message box that blocks the UI thread, so the call is posted and
            // the box is answered from here.
            program.Controller.mainForm.BeginInvoke(new MethodInvoker(delegate { SendFromShell("fileInfo", path); }));
            string shown = null;
            Assert.True(ProgramFixture.WaitFor(delegate { return (shown = program.AnswerMessageBox(DialogResult.OK)) != null; }, 10));
            Assert.Equal(ResourceText.FileNotInQueue, shown);
        }

        /// <summary>
        /// The token is asked with the login in a POST: a wrong password gets none and is
        /// reported, the right one gets it.
        /// </summary>
        [Fact]
        public void SearchWithoutATokenReportsTheError()
        {
            List<string> messages = new List<string>();
            ResultLog.LogGenericMessage collect = delegate(string message) { messages.Add(message); };
            ResultLog.Instance.OnMessagePosted += collect;
            // The finally block restores the right password, so later tests that log in with this
            // account still succeed.
            Configuration.Instance.PassWord = "not the password";
            try
            {
                program.OnUI(delegate
                {
                    program.CallHandler("toolStripButtonSearch_Click");
                });
                Assert.Contains(ResourceText.FailedLoginNetworkDown, messages);
                messages.Clear();
                Configuration.Instance.PassWord = "secret";
                program.OnUI(delegate
                {
                    program.CallHandler("toolStripButtonSearch_Click");
                });
            }
            finally
            {
                ResultLog.Instance.OnMessagePosted -= collect;
                Configuration.Instance.PassWord = "secret";
            }
            Assert.DoesNotContain(ResourceText.FailedLoginNetworkDown, messages);
        }

        /// <summary>
        /// An upload, then the backup found complete by the status watch: its tray balloon (shown
        /// at most every six hours, so when it last showed is cleared first) is a window made on a
        /// pool thread. The Account button then waits on the UI thread for the service's token,
        /// press after press.
        /// </summary>
        [Fact]
        public void AccountButtonReturnsAfterABackupCompleted()
        {
            string folder = TestFolders.Fresh("account");
            string path = Path.Combine(folder, "uploaded.txt");
            File.WriteAllText(path, "uploaded " + Guid.NewGuid());
            Configuration.Instance.FoldersToBackup = new BackupFoldersMap { folder };
            BramevioController controller = program.Controller;
            object notifyIcon = ProgramFixture.Field<object>(controller, "notifyIcon");
            // The balloon shows at most once in six hours. Resetting when it last showed stops an
            // earlier test from suppressing it.
            notifyIcon.GetType().GetField("timeLastBackupCompletedMessage", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(notifyIcon, new DateTime());
            program.OnUI(delegate
            {
                // The queue is emptied first, so the only upload is this file. ToggleActive
                // resumes the controller suspended in the constructor.
                BackupQueueManager.Instance.RestartBackup();
                BackupQueueManager.Instance.UploadNow(path);
                controller.ToggleActive();
            });
            Assert.True(ProgramFixture.WaitFor(delegate
            {
                return File.Exists(StandIn.StoredFile("tester", path)) && controller.BackupLog.CurrentStatus == MA.Model.BackupCycle.BackupRunningStatus.Completed;
            }, 60), "the backup did not complete");
            for (int i = 0; i < 10; i++)
            {
                IAsyncResult pressed = controller.mainForm.BeginInvoke(new MethodInvoker(delegate
                {
                    program.CallHandler("toolStripButton4_Click");
                }));
                // Each of the ten presses must return within 3 s; one that hangs fails the test
                // with its number.
                Assert.True(pressed.AsyncWaitHandle.WaitOne(3000), "press " + (i + 1) + " did not return");
            }
        }

        [Fact]
        public void HotkeyFollowsTheConfigurationAndOpensTheSearchTab()
        {
            GlobalHotkey hotkey = new GlobalHotkey();
            Configuration.Instance.HotkeyLetter = "Q";
            Configuration.Instance.HotkeyDoubleModifier = true;
            // With the double modifier on, the letter is ignored.
            Assert.Equal("Ctrl+Ctrl", hotkey.GetHotkeyString());
            Configuration.Instance.HotkeyDoubleModifier = false;
            Assert.Equal("Ctrl+Q", hotkey.GetHotkeyString());

            program.OnUI(delegate
            {
                // The window is hidden first, so seeing it Visible afterwards shows the hotkey
                // brought it back.
                program.Controller.mainForm.Hide();
                BramevioController.Instance.GetType().GetMethod("SetupHotkey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(program.Controller, null);
                object handler = ProgramFixture.Field<object>(ProgramFixture.Field<object>(program.Controller, "HotKey"), "HotKey");
                Deliver(handler, Message.Create(((Form)handler).Handle, WM_HOTKEY, new IntPtr(1), IntPtr.Zero));
            });
            Assert.True(ProgramFixture.WaitFor(delegate
            {
                return program.OnUI(delegate
                {
                    return program.Controller.mainForm.Visible && ProgramFixture.Field<object>(program.Controller.mainForm, "viewMode").ToString() == "Search";
                });
            }, 10));
        }
    }
}
