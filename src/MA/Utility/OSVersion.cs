using System;

namespace MA.Utility
{
  /// <summary>
  /// Gets operating system information.
  /// Used to obtain operating system version.
  /// </summary>
  public class OSVersion
  {

		/// <summary>
		/// Checks to see of the Operating System
		/// is Vista OR LATER. Windows8, etc.
		/// </summary>
		/// <returns></returns>
		public static bool IsVistaOrLater()
		{
			if (GetOS() <= OS.WindowsXP)
				return false;
			else
				return true;
		}



		/// <summary>
		/// Returns the operating system.
		/// </summary>
		/// <returns></returns>
    public static OS GetOS()
    {
			System.OperatingSystem os = Environment.OSVersion;
			System.PlatformID pid = os.Platform;

			switch (pid)
			{
				case PlatformID.Win32Windows:
					{
						int minorVersion = os.Version.Minor;

						switch (minorVersion)
						{
							case 0: return OS.Windows95;
							case 10: return OS.Windows98;
							case 90: return OS.WindowsME;
						}

						break;
					}
				case PlatformID.Win32NT:
					{
						int majorVersion = os.Version.Major;

						switch (majorVersion)
						{
							case 3: return OS.WindowsNT351;
							case 4: return OS.WindowsNT40;
							case 5: if ( os.Version.Minor == 0)
											  return OS.Windows2000;
										  else
												return OS.WindowsXP;
						}

						break;
					}
			}

			return OS.WindowsVista;
    }

    public enum OS
    {
      Unknown,
      Windows95,      // Win32 Win95
      WindowsNT351,   // Win32 NT 3.51
      WindowsNT40,    // Win32 NT 4
      Windows98,      // Win32 Win98
      WindowsME,      // Win32 WinMe
      Windows2000,    // Win32 NT 5
      WindowsXP,      // Win32 NT 5.1
			WindowsVista,   // Win32 NT 6
    }
  }
}
