using System;

using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.IO;

namespace MA.Utility
{
	public class NetworkShortcuts
	{
		/// <summary>
		/// Timeout time (in ms) to wait for a new shortcut
		/// to exist in the file system.
		/// </summary>
		private const int WaitTimeout = 10000;

		[DllImport("NativeUtility.dll", CharSet = CharSet.Unicode)]
		private static extern bool SaveCredentials(string url, string username, string password);

		private static string staticUsername;
		private static string staticPassword;
		private static string lastLinkLocationPhysical;
		private static string lastUrl;
		private static bool DavShortcutCreated = false;


		public static bool IsNetworkShortcutFile(string path)
		{
			if (Path.GetFileName(path).ToLower().Equals("desktop.ini"))
				return true;

			if (Path.GetFileName(path).ToLower().Equals("target.lnk"))
				return true;

			return false;
		}

		/// <summary>
		/// Returns true if the given letter with colons (eg. "C:") already exists as an available
		/// drive letter.
		/// </summary>
		/// <param name="letterWithColon"></param>
		/// <returns></returns>
		private static bool LetterExists(string letterWithColon)
		{
			DriveInfo [] drives = DriveInfo.GetDrives();
			foreach (DriveInfo drive in drives)
			{
				try
				{
					if (drive.RootDirectory.ToString().ToLower().Contains(letterWithColon.ToLower()))
						return true;
				}
				catch (IOException)
				{
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first availalbe drive letter for a mapped drive.
		/// </summary>
		/// <returns>
		/// Returns the first availalbe drive letter for a mapped drive in the form of "E:"
		/// (including the colon).
		/// </returns>
		private static string GetAvailableDriveLetter()
		{
			char l = 'e';
			string newLetter = l + ":";
			while (LetterExists(newLetter))
			{
				l++;
				newLetter = l + ":";
			}
			return newLetter;
		}

		/// <summary>
		/// Deletes an old webdav shortcut
		/// </summary>
		/// <param name="oldPath"></param>
		public static void DeleteOldShortcut( string oldPath )
		{
			if (!OSVersion.IsVistaOrLater())
				return;

			try
			{
				AddNetworkConnection.WNetCancelConnection2(VistaDAVPath, 0, false);
			}
			catch (Exception )
			{
			}
		}


		/// <summary>
		/// Used to start the webdav connection process (explorer.exe).
		/// </summary>
		/// <param name="localPath"></param>
		/// <returns></returns>
		public static bool LaunchDavShortcut(string localPath)
		{
			// Overkill, but why not...
			if (!CheckDavShortcutCreated(localPath))
				return false;

			try
			{
				Process p = new Process();
				p.StartInfo.FileName = "explorer.exe";
				p.StartInfo.Arguments = localPath;
				p.StartInfo.UseShellExecute = true;
				p.Start();
			}
			catch (IOException )
			{
				return false;
			}

			return true;
		}


		private static void SaveCredentialsOnKeyring(string url, string username, string password)
		{
			SaveCredentials(url, username, password);
		}
		

		/// <summary>
		/// Creates a WebDAV shortcut on "Computer"  from a given URL, username and password.
		/// </summary>
		/// <param name="url">
		/// The URL of the Webdav folder to create the shortcut for.
		/// </param>
		/// <param name="username">
		/// The username to authenticate the shortcut with.
		/// </param>
		/// <param name="password">
		/// The password to authenticate the shortcut with.
		/// </param>
		/// <param name="oldPath">
		/// If not blank: The old path to the shortcut - this shortcut will be deleted.
		/// </param>
		/// <param name="linkLocationPhysical">
		/// (Applies to pre Vista only):
		/// The path to store the shortcut at.
		/// </param>
		/// <returns>
		/// The name of the shortcut - can be launched with LaunchDavShortcut.
		/// </returns>
		public static string CreateWebDAVShortcut(string url, string username, string password, string oldPath, string linkLocationPhysical)
		{
			bool isVistaLater = false;
			string shortcutPathToCheck = "";

			if (!OSVersion.IsVistaOrLater())
			{
				lastLinkLocationPhysical = linkLocationPhysical;
				lastUrl = url;
				DoCreateShortcut(username,
												 password,
												 url,
												 linkLocationPhysical);
        shortcutPathToCheck = linkLocationPhysical + Paths.DirectorySeparator + "Bramevio Online Files";
				DavShortcutCreated = true;
			}
			else
			{
				isVistaLater = true;
				shortcutPathToCheck = VistaDAVPath;
				staticUsername = username;
				staticPassword = password;
			}

			// Verify shortcut exists
			if ((!isVistaLater) && (!VerifyShortcutExists(shortcutPathToCheck)))
				return "";			

			return shortcutPathToCheck;
		}


		private static string VistaDAVPath
		{
			get
			{
				return @"\\" + BuildConfiguration.DevelopmentServerPrefix + "dav." + BuildConfiguration.BaseServer + @"@SSL\DavWWWRoot";
			}
		}


		private static bool VerifyShortcutExists(string path)
		{
			if (!Directory.Exists(path))
				return false;
			return true;
		}

		/// <summary>
		/// Actually creates a shortcut.
		/// </summary>
		/// <param name="username"></param>
		/// <param name="password"></param>
		/// <param name="url"></param>
		/// <param name="linkLocationPhysical"></param>
		/// <returns></returns>
		private static string DoCreateShortcut(string username, string password, string url, string linkLocationPhysical)
		{
			if (!OSVersion.IsVistaOrLater())
			{
        CreateFolderShortcut.Create(url, linkLocationPhysical);
        return linkLocationPhysical + "Bramevio Online Files";
			}

			// Vista uses another program to create the webdav shortcut.
			AddNetworkConnection addConnection = new AddNetworkConnection();
			addConnection.AddConnection(VistaDAVPath, username, password);

			DavShortcutCreated = VerifyShortcutExists(VistaDAVPath);
			return VistaDAVPath;
		}

		/// <summary>
		/// Verifies that the DAV link is created; otherwise creates a new using the last provided credentials.
		/// 
		/// A lot of software has been removing the shortcut - there does not seem to be a way to prevent this
		/// programmatically.
		/// (Antivirus, Antotrunner, etc have been removing this)
		/// </summary>
		private static bool CheckDavShortcutCreated( string localPath )
		{
			if (DavShortcutCreated && VerifyShortcutExists(localPath))
				return true;

			DoCreateShortcut(
				staticUsername,
				staticPassword,
				lastUrl,
				lastLinkLocationPhysical);

			return VerifyShortcutExists(localPath);
		}
	}
}
