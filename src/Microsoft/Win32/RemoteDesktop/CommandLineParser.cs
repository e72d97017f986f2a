using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Microsoft.Win32.RemoteDesktop
{
    /// <summary>
    /// Parser class that will work with RDP's Desktop Sharing API.  
    /// </summary>
    /// <remarks>
    /// http://www.msdn.microsoft.com/library/default.asp?url=/library/en-us/termserv/termserv/remote_desktop_sharing_api_reference.asp
    /// http://msdn2.microsoft.com/en-us/library/aa383623.aspx
    /// </remarks>
    public partial class CommandLineParser
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        private CommandLineParser()
        {
        }

        /// <summary>
        /// Parse a command line into an array of arguments.
        /// </summary>
        /// <param name="CommandLine"></param>
        /// <param name="Arguments"></param>
        public static uint CommandLineToArgv(string CommandLine, out string[] Arguments)
        {
            uint argc;
            // The native call allocates the pointer array. It is freed with FreeHGlobal, and on
            // the error path it is not freed because it is null.
            IntPtr argv = SafeCommandLineToArgvW(CommandLine, out argc);
            if (IntPtr.Zero == argv)
            {
                throw new Exception("MyCommandLineToArgv returned invalid data pointer [" + CommandLine + "]", new SystemCallException("CommandLineToArgvW", SystemCallException.GetLastError()));
            }

            // Arguments are read in order; each one is a native string pointer stored at offset i
            // times the pointer size, for example 8 bytes apart in a 64-bit process.
            Arguments = new string[(int)argc];
            for (uint i = 0; i < argc; ++i)
            {
                IntPtr s = Marshal.ReadIntPtr(argv, (int)(i * Marshal.SizeOf(typeof(IntPtr))));
                Arguments[i] = Marshal.PtrToStringAuto(s);
            }
            Marshal.FreeHGlobal(argv);
            return argc;
        }

        #region CommandLine arg parser

        // The first arg is always the exe name or AppId name, ie. AppName.exe.  
        // So, Index 0 will be "AppName.exe.", that's why we start at index 1.
        public const int RdpCommandLineArgsStartWith = 1;

        // RDP 5.1 only supposed max 10 cmd-line args, but could we have more? 
        // cp throws ArgumentOutOfRangeException if too many args -> "#cmdLineArgs > 0xF".  
        public const int MaxRdpCommandLineArgs = 15;

        // CommandLine loader (inserted for debugging desktopsharing).
        public static void LoadRdpCommandLineArgs(ref string[] Arguments)
        {
            CommandLineToArgv(Environment.CommandLine, out Arguments);
        }

        public static uint LoadRdpCommandLineArgsWithNull ( ref string[] Arguments )
        {
            string CommandLine = Environment.CommandLine;
            // Capacity leaves room for the extra terminator appended below.
            int nLen = Marshal.SystemMaxDBCSCharSize + CommandLine.Length;
            StringBuilder sb = new StringBuilder(nLen);

            sb.Append ( CommandLine );
            // An explicit NUL is appended before parsing, which CommandLineToArgv then passes to
            // the native parser.
            sb.Append ("\0");
            return CommandLineToArgv(sb.ToString(), out Arguments);
        }

        #endregion
    }
}
