using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Microsoft.Win32;

namespace MELRONIX.UI
{
	/// <summary>
	/// Utility class for some win32 functions
	/// </summary>
	class ModuleUtilities
	{
		/// <summary>
		/// Retrieves the running executable's full path through kernel32. A return value of zero
		/// means failure.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		static extern uint GetModuleFileName([In] IntPtr hModule, [Out] StringBuilder lpFilename, [In][MarshalAs(UnmanagedType.U4)] int nSize);

		/// <summary>
		/// Gets the startup path.
		/// </summary>
		/// <value>The startup path.</value>
        public static string StartupPath
		{
			get
			{
				// Room for 260 characters; a longer path comes back cut short, not as an error.
				StringBuilder pathBuf = new StringBuilder(260);
				// A null module handle selects the executable of the current process.
				if (GetModuleFileName(IntPtr.Zero, pathBuf, pathBuf.Capacity) == 0)
					return "";
				return pathBuf.ToString();
			}
		}

		/// <summary>
		/// Gets the startup folder.
		/// </summary>
		/// <value>The startup folder.</value>
        public static string StartupFolder
		{
			get
			{
				// An empty path from a failed lookup reaches GetDirectoryName as it stands.
				return Path.GetDirectoryName(StartupPath);
			}
		}

		/// <summary>
		/// Sets the autorun in the registry.
		/// </summary>
        public static void SetAutoRun()
		{
			// The per-user Run key starts the program at this user's logon only.
			using (RegistryKey key =
				Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run"))
			{
				// Writing again overwrites the entry under the same name, so repeat calls leave
				// one entry.
				key.SetValue(
					BuildConfiguration.ProgramNameNonLocalized,
					ModuleUtilities.StartupPath);
			}
		}
	}
}
