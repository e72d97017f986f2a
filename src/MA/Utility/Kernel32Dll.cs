using System;
using System.Runtime.InteropServices;

namespace MA.Utility
{
  public class Kernel32Dll
  {
    public const int SEM_FAILCRITICALERRORS = 0x0001;

    public const uint DRIVE_UNKNOWN = 0; 
    public const uint DRIVE_NO_ROOT_DIR = 1;
    public const uint DRIVE_REMOVABLE = 2;
    public const uint DRIVE_FIXED = 3;
    public const uint DRIVE_REMOTE = 4;
    public const uint DRIVE_CDROM = 5;
    public const uint DRIVE_RAMDISK = 6;

    [Flags]
    public enum EXECUTION_STATE : uint
    {
      // Informs the system that the state being set should remain in 
      // effect until the next call that uses ES_CONTINUOUS and one of 
      // the other state flags is cleared.
      ES_CONTINUOUS = 0x80000000,

      // Informs the system that the caller requires the system to be 
      // in the working state and not consider entering sleep. 
      ES_SYSTEM_REQUIRED = 0x00000001,

      // Informs the system that the caller requires the system to be in 
      // the working state and not turn off the display.
      ES_DISPLAY_REQUIRED = 0x00000002,
    }

    /// <summary>
    /// Causes a running application to override the default power management. This 
    /// function informs Microsoft Windows of the current execution state of the application.
    /// </summary>
    /// <param name="esFlags">Specifies the state policies for the application.</param>
    /// <returns>When the function succeeds, the return value is the previous state flags in a 
    /// EXECUTION_STATE structure.   If the function fails, the return value is NULL.</returns>
    [DllImport("kernel32.dll", CharSet=CharSet.Auto)]
    public static extern EXECUTION_STATE SetThreadExecutionState(
      EXECUTION_STATE esFlags);


		/// <summary>
		/// Controls whether the system will handle the specified types of serious errors, or whether the process will handle them. 
		/// </summary>
		/// <param name="uMode">
		/// The process error mode.
		/// </param>
		/// <returns>
		/// The return value is the previous state of the error-mode bit flags.
		/// </returns>
    [DllImport("kernel32.dll")]
		public static extern int SetErrorMode(int uMode);


		/// <summary>
		/// Returns the current state of the Error Mode.
		/// </summary>
		/// <returns></returns>
    [DllImport("kernel32.dll")]
		public static extern int GetErrorMode();


    /// <summary>
    /// Determines whether a disk drive is a removable, fixed, CD-ROM, RAM disk, or network drive.
    /// </summary>
		/// <param name="lpRootPathName">
		/// Points to a null-terminated string that specifies the root directory 
		/// of the disk to return information about. If lpRootPathName is NULL, 
		/// the function uses the root of the current directory.
		/// </param>
		/// <returns>
		/// The return value specifies the type of drive. </returns>
    [DllImport("kernel32.dll")]
    public static extern uint GetDriveType(string lpRootPathName);


		/// <summary>
		/// Returns information about the file system and volume associated with the root directory specified.
		/// </summary>
		/// <param name="lpRootPathName">
		/// Address of root directory of the file system.
		/// </param>
		/// <param name="lpVolumeNameBuffer">
		/// Address of name of the volume.
		/// </param>
		/// <param name="nVolumeNameSize">
		/// Length of lpVolumeNameBuffer, in TCHARs.
		/// </param>
		/// <param name="lpVolumeSerialNumber">
		/// Address of volume serial number.
		/// </param>
		/// <param name="lpMaximumComponentLength">
		/// Address of system's maximum filename length.
		/// </param>
		/// <param name="lpFileSystemFlags">
		/// Address of file system flags.
		/// </param>
		/// <param name="lpFileSystemNameBuffer">
		/// Address of name of file system.
		/// </param>
		/// <param name="nFileSystemNameSize">
		/// Length of lpFileSystemNameBuffer, in TCHARs.
		/// </param>
		/// <returns>
		/// true if successful, otherwise false.
		/// </returns>
    [DllImport("kernel32.dll")]
		public static extern bool GetVolumeInformation(string lpRootPathName, 
																									 System.Text.StringBuilder lpVolumeNameBuffer,
																									 int nVolumeNameSize,
																									 ref int   lpVolumeSerialNumber,
																									 ref int   lpMaximumComponentLength,
																									 ref int   lpFileSystemFlags,
																									 System.Text.StringBuilder lpFileSystemNameBuffer,
																									 int nFileSystemNameSize);
  }
}
