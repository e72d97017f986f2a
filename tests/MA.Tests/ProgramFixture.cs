using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MA.Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MA.Tests
{
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }

    /// <summary>
    /// The program as Program.Main starts it, with a saved configuration for the stand-in's
    /// "tester" account: the controller runs its message loop on a thread of its own. The engine
    /// is launched, then suspended, so each test decides what runs.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        public BramevioController Controller;
        private Thread uiThread;

        public ProgramFixture()
        {
            StandIn.Post("/_test/account", "un=tester&pw=secret&paid=0&expired=0");
            Directory.CreateDirectory(Configuration.UserDataFolder);
            foreach (string saved in new string[] { "backupQueue.dat", "backupResultsLog.dat", "state.dat" })
                File.Delete(Path.Combine(Configuration.UserDataFolder, saved));
            Configuration configuration = Configuration.Instance;
            configuration.UserName = "tester";
            configuration.PassWord = "secret";
            configuration.FoldersToBackup = new BackupFoldersMap { TestFolders.Fresh("program") };
            configuration.ExcludeFolders = new BackupFoldersMap();
            configuration.Serialize();

            ManualResetEvent created = new ManualResetEvent(false);
            uiThread = new Thread(delegate()
            {
                Controller = new BramevioController();
                created.Set();
                Application.Run(Controller);
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            created.WaitOne();
            OnUI(delegate { Controller.ShowForm(); Controller.Suspend(); });
        }

        public void OnUI(Action action)
        {
            Controller.mainForm.Invoke(action);
        }

        public T OnUI<T>(Func<T> function)
        {
            return (T)Controller.mainForm.Invoke(function);
        }

        /// <summary>
        /// Answers the message box on screen (on the thread that shows it) and returns its text;
        /// null while there is none.
        /// </summary>
        public string AnswerMessageBox(DialogResult answer)
        {
            return OnUI(delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.GetType().Name != "MessageBoxForm")
                        continue;
                    form.BeginInvoke(new MethodInvoker(delegate { form.DialogResult = answer; }));
                    return Field<string>(form, "msgbox_text");
                }
                return null;
            });
        }

        /// <summary>
        /// Calls a handler of the main window as its button or menu item does, on the calling
        /// thread.
        /// </summary>
        public void CallHandler(string handler)
        {
            typeof(Form1).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Controller.mainForm, new object[] { null, null });
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// Polls until the condition holds, for at most the given seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }

        public void Dispose()
        {
            OnUI(delegate { Controller.CloseProgram(); });
        }
    }
}
