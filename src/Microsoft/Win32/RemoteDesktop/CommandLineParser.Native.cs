using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Win32.RemoteDesktop
{
    public partial class CommandLineParser
    {
        [DllImport("shell32.dll", SetLastError = true)]
        static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string lpCmdLine, out int pNumArgs);

        [DllImport("kernel32.dll")]
        static extern IntPtr LocalFree(IntPtr hMem);

        /// <summary>
        /// Copies what shell32 returns into one HGlobal block, freed by the caller with
        /// FreeHGlobal: the argument pointers, then the arguments, in the platform's string
        /// encoding that PtrToStringAuto reads.
        /// </summary>
        static IntPtr SafeCommandLineToArgvW(string commandLine, out uint argc)
        {
            int count;
            // shell32 allocates this array with LocalAlloc; it is freed below once everything is
            // copied.
            IntPtr nativeArgv = CommandLineToArgvW(commandLine, out count);
            argc = 0;
            // On failure argc stays 0 and nothing is allocated; SetLastError lets
            // GetLastWin32Error give the reason.
            if (nativeArgv == IntPtr.Zero)
                return IntPtr.Zero;
            // Two-byte characters mean UTF-16; otherwise UTF-8.
            Encoding encoding = Marshal.SystemDefaultCharSize == 2 ? Encoding.Unicode : Encoding.UTF8;
            byte[][] arguments = new byte[count][];
            // Example, 64-bit with UTF-16: "a" and "bc" take 16 bytes of pointers plus 4 and 6
            // bytes of text, 26 in all. The texts start at offsets 16 and 20.
            int size = count * IntPtr.Size;
            for (int i = 0; i < count; i++)
            {
                arguments[i] = encoding.GetBytes(Marshal.PtrToStringUni(Marshal.ReadIntPtr(nativeArgv, i * IntPtr.Size)) + "\0");
                size += arguments[i].Length;
            }
            LocalFree(nativeArgv);
            IntPtr argv = Marshal.AllocHGlobal(size);
            int offset = count * IntPtr.Size;
            for (int i = 0; i < count; i++)
            {
                // Each pointer holds the absolute address of its string inside the same block, so
                // one FreeHGlobal frees everything.
                Marshal.WriteIntPtr(argv, i * IntPtr.Size, new IntPtr(argv.ToInt64() + offset));
                Marshal.Copy(arguments[i], 0, new IntPtr(argv.ToInt64() + offset), arguments[i].Length);
                offset += arguments[i].Length;
            }
            argc = (uint)count;
            return argv;
        }
    }

    public class SystemCallException : Exception
    {
        /// <summary>
        /// The message reads, for example, "Name failed with error 5".
        /// </summary>
        public SystemCallException(string functionName, int errorCode)
            : base(functionName + " failed with error " + errorCode)
        {
        }

        public static int GetLastError()
        {
            return Marshal.GetLastWin32Error();
        }
    }
}
