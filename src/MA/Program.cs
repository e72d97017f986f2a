using System;
using System.Windows.Forms;
using MA.Utility;
using Microsoft.Win32.RemoteDesktop;

namespace MA
{
    static class Program
    {
        private static SingleInstanceChecker singleInstanceChecker;
        private static readonly string[] ShellTags = new string[] { "sendFile", "sendFileToFriend", "fileInfo" };

        /// <summary>
        /// A second start brings the running program to the front and exits.
        /// </summary>
        [STAThread]
        static void Main()
        {
            singleInstanceChecker = new SingleInstanceChecker();
            if (singleInstanceChecker.CheckOtherInstanceRunning(true))
                return;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new BramevioController());
            CloseSingleInstanceChecking();
        }

        public static void CloseSingleInstanceChecking()
        {
            if (singleInstanceChecker != null)
                singleInstanceChecker.Dispose();
            singleInstanceChecker = null;
        }

        /// <summary>
        /// A start from the shell extension names a tag (sendFile, sendFileToFriend, fileInfo) and a
        /// path: it is handled as the message the running program would get, once the program's
        /// message loop runs.
        /// </summary>
        public static void ExecuteCommandLineCommands()
        {
            string[] arguments = null;
            CommandLineParser.LoadRdpCommandLineArgs(ref arguments);
            int tagIndex = CommandLineParser.RdpCommandLineArgsStartWith;
            if (arguments.Length < tagIndex + 2 || Array.IndexOf(ShellTags, arguments[tagIndex]) < 0)
                return;
            BramevioController controller = BramevioController.Instance;
            controller.mainForm.BeginInvoke(new InterprocessMessages.OnMessageReceivedDelegate(controller.OnMessageReceivedFromShell),
                arguments[tagIndex], arguments[tagIndex + 1]);
        }
    }
}
