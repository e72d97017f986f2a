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
            byte[] text = Encoding.Unicode.GetBytes(tag + "\0" + data + "\0");
            IntPtr low;
            long hint = 0x10000000;
            while ((low = mmap(new IntPtr(hint), new UIntPtr(65536), 3, 0x02 | 0x20 | 0x100000, -1, IntPtr.Zero)).ToInt64() != hint)
                hint += 0x1000000;
            Marshal.WriteInt64(low, 0, WmCpyDta_BaseDefaultMsgId());
            Marshal.WriteInt32(low, 8, text.Length);
            Marshal.WriteIntPtr(low, 16, new IntPtr(low.ToInt64() + 64));
            Marshal.Copy(text, 0, new IntPtr(low.ToInt64() + 64), text.Length);
            return Message.Create(window, WM_COPYDATA, IntPtr.Zero, low);
        }

        static void Deliver(object window, Message message)
        {
            object[] arguments = new object[] { message };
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
            Assert.Equal(path, BackupQueueManager.Instance.GetNextFileToDispatch(0).path);
            Assert.True(BackupQueueManager.Instance.FindFile(path).ForceInclusion);
        }

        [Fact]
        public void FileInfoOfAFileNotQueuedSaysFileNotInQueue()
        {
            string path = Path.Combine(TestFolders.Fresh("shell-info"), "not queued.txt");
            File.WriteAllText(path, "not queued");
            program.Controller.mainForm.BeginInvoke(new MethodInvoker(delegate { SendFromShell("fileInfo", path); }));
            string shown = null;
            Assert.True(ProgramFixture.WaitFor(delegate
            {
                shown = program.OnUI(delegate
                {
                    List<Form> boxes = new List<Form>();
                    foreach (Form form in Application.OpenForms)
                        if (form.GetType().Name == "MessageBoxForm")
                            boxes.Add(form);
                    foreach (Form box in boxes)
                        box.Close();
                    return boxes.Count == 0 ? null : ProgramFixture.Field<string>(boxes[0], "msgbox_text");
                });
                return shown != null;
            }, 10));
            Assert.Equal(ResourceText.FileNotInQueue, shown);
        }

        [Fact]
        public void SearchWithoutATokenReportsTheError()
        {
            List<string> messages = new List<string>();
            ResultLog.LogGenericMessage collect = delegate(string message) { messages.Add(message); };
            ResultLog.Instance.OnMessagePosted += collect;
            Configuration.Instance.PassWord = "not the password";
            try
            {
                program.OnUI(delegate
                {
                    typeof(Form1).GetMethod("toolStripButtonSearch_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(program.Controller.mainForm, new object[] { null, null });
                });
            }
            finally
            {
                ResultLog.Instance.OnMessagePosted -= collect;
                Configuration.Instance.PassWord = "secret";
            }
            Assert.Contains(ResourceText.FailedLoginNetworkDown, messages);
        }

        [Fact]
        public void HotkeyFollowsTheConfigurationAndOpensTheSearchTab()
        {
            GlobalHotkey hotkey = new GlobalHotkey();
            Configuration.Instance.HotkeyLetter = "Q";
            Configuration.Instance.HotkeyDoubleModifier = true;
            Assert.Equal("Ctrl+Ctrl", hotkey.GetHotkeyString());
            Configuration.Instance.HotkeyDoubleModifier = false;
            Assert.Equal("Ctrl+Q", hotkey.GetHotkeyString());

            program.OnUI(delegate
            {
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
