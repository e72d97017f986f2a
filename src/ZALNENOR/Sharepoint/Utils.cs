/*
 * Builds a folder that stands in for a shortcut to a SharePoint site. CreateSPSShortcut runs every
 * step in a fixed order: CreateFolder makes the folder, CreateIniFile writes desktop.ini into it,
 * and CreateLinkFile writes target.lnk holding the site name and URL. Then the ini file is marked
 * Hidden and System, and the folder is marked System. The helpers share no state and pass only
 * file paths between them. Failures while making the folder, writing the ini file or setting
 * attributes come back as ApplicationException with the cause inside, while errors from writing
 * the link file pass through unwrapped.
 */
using System;
using System.IO;
using System.Text;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ZALNENOR.Sharepoint
{
	public class Utils
	{
		/// <summary>
		/// Creates a local folder shortcut in urlFolder, named siteName, that points to the SharePoint Services site at siteURL.
		/// </summary>
		public static void CreateSPSShortcut(string urlFolder, string siteURL, string siteName)
		{
			// create the shortcut folder

			string folderPath = CreateFolder(urlFolder, siteName);

			// create the INI file to give the folder its SharePoint icon

			string iniFilePath = CreateIniFile(folderPath);

			// create the real target to give the folder its functionality (to open the SharePoint Services site)

			CreateLinkFile(folderPath, siteURL, siteName);

			// set the INI file attributes (required to get the special interface)

			SetIniFileAttributes(iniFilePath);

			// set the folder attributes 

			SetFolderAttributes(folderPath);
		}

		/// <summary>
		/// Writes the link file byte by byte. It writes a fixed run of bytes, with a URL-length
		/// flag in two places. Then it writes the site name and the URL, each as a length byte, its
		/// UTF-16 big-endian bytes and zero padding. IO errors are not caught here and reach the
		/// caller as they are.
		/// </summary>
		static private string CreateLinkFile(string folderPath, string siteURL,  string siteName)
		{
			// folderPath comes from CreateFolder without a trailing separator, so the separator is
			// added here.
			string linkFilePath = folderPath + "\\target.lnk";

			// FileMode.Create replaces any target.lnk already in the folder, so running the method
			// again rewrites the file.
			FileStream filestream = new FileStream(linkFilePath, FileMode.Create);
			Encoding encode = System.Text.Encoding.GetEncoding(28591);
			BinaryWriter binwriter = new BinaryWriter(filestream, encode);

			// Each char goes through Latin-1 (code page 28591), so every char up to 0xFF becomes
			// the one byte of the same value, whatever the machine's code page.
			binwriter.Write ('L');
			// Every byte up to the first flag is the same for every shortcut. Only the flags,
			// lengths, name and URL vary.
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\u0001');
			binwriter.Write ('\u0014');
			binwriter.Write ('\u0002');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('À');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('F');
			binwriter.Write ('\u0081');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\u0001');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('ÿ');

			//added flag for urls of 44 or less characters
			if (siteURL.Length <=44)
			{
				// A URL of 44 characters or fewer writes 0 here; a 45-character URL takes the else
				// branch and writes 1.
				binwriter.Write ('\0');
			}
			else
			{
				binwriter.Write ('\u0001');
			}

			// Fixed bytes again, up to the second flag.
			binwriter.Write ('\u0014');
			binwriter.Write ('\0');
			binwriter.Write ('\u001F');
			binwriter.Write ('P');
			binwriter.Write ('à');
			binwriter.Write ('O');
			binwriter.Write ('Ð');
			binwriter.Write (' ');
			binwriter.Write ('ê');
			binwriter.Write (':');
			binwriter.Write ('i');
			binwriter.Write ('\u0010');
			binwriter.Write ('¢');
			binwriter.Write ('Ø');
			binwriter.Write ('\u0008');
			binwriter.Write ('\0');
			binwriter.Write ('+');
			binwriter.Write ('0');
			binwriter.Write ('0');
			binwriter.Write ('\u009D');
			binwriter.Write ('\u0014');
			binwriter.Write ('\0');
			binwriter.Write ('.');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('ß');
			binwriter.Write ('ê');
			binwriter.Write ('½');
			binwriter.Write ('e');
			binwriter.Write ('Â');
			binwriter.Write ('Ð');
			binwriter.Write ('\u0011');
			binwriter.Write ('¼');
			binwriter.Write ('í');
			binwriter.Write ('\0');
			binwriter.Write ('\u00A0');
			binwriter.Write ('É');
			binwriter.Write ('\n');
			binwriter.Write ('µ');
			binwriter.Write ('\u000F');
			binwriter.Write ('¤');

			//added flag for urls of 44 or less characters
			if (siteURL.Length <=44)
			{
				// This uses the same test as the first flag, so the two flag bytes always match.
				binwriter.Write ('\0');
			}
			else
			{
				binwriter.Write ('\u0001');
			}

			binwriter.Write ('L');
			binwriter.Write ('P');
			binwriter.Write ('\0');
			binwriter.Write ('\u0001');
			binwriter.Write ('B');
			binwriter.Write ('W');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\u0010');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');

			// The length goes through Latin-1 as one byte, so it counts characters, not bytes.
			// "Team" writes 4 here and then 8 bytes of text.
			binwriter.Write ((char)siteName.Length);
			// BigEndianUnicode gives two bytes per character, high byte first, so "Hi" becomes 00
			// 48 00 69. Write(byte[]) stores these as they are, without passing through Latin-1.
			byte[] siteNameBytes = ToByteArray(siteName, System.Text.Encoding.BigEndianUnicode);
			binwriter.Write(siteNameBytes);
			// Three zero bytes end the name section.
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');

			// The URL follows the same layout as the name: a 20-character URL writes 20 here and
			// then 40 bytes.
			binwriter.Write ((char)siteURL.Length);
			byte[] targetBytes = ToByteArray(siteURL, System.Text.Encoding.BigEndianUnicode);
			binwriter.Write(targetBytes);
			// Thirteen zero bytes end the file.
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');
			binwriter.Write ('\0');

			// close the binary stream
			binwriter.Close();

			// close the file stream
			filestream.Close();
			// Both streams are closed before returning, so the whole file is on disk.
			return linkFilePath;
		}

		/// <summary>
		/// Returns urlFolder + siteName after making sure that folder exists.
		/// </summary>
		static private string CreateFolder(string urlFolder, string siteName)
		{
			// create the shortcut folder in the specified location
			try
			{
				// verify that the folder location is valid
				if (!Directory.Exists(urlFolder))
				{
					// This throw is inside the try, so the catch below wraps it and the caller
					// sees "Could not create the shortcut folder" with this message as the inner
					// exception.
					throw new ApplicationException("Could not find the url folder.  Cannot create shortcut.");
				}

				// The path is joined with no separator, so urlFolder must end with one:
				// "C:\Links\" + "Team" gives "C:\Links\Team", but "C:\Links" + "Team" gives
				// "C:\LinksTeam". If the folder already exists, CreateDirectory does not fail.
				System.IO.Directory.CreateDirectory(urlFolder + siteName);

				Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(urlFolder + siteName));
			}
			catch (Exception e)
			{
				Console.WriteLine("The process failed: {0}", e.ToString());
				// Every failure is logged to the console and rethrown with the original exception
				// kept as the inner exception.
				throw new ApplicationException("Could not create the shortcut folder.", e);
			}

			return urlFolder + siteName;
		}

		/// <summary>
		/// Writes four fixed lines to desktop.ini in the folder and returns the file's path.
		/// </summary>
		static private string CreateIniFile(string folderPath)
		{
			string iniFilePath;

			//! Contents of a desktop.ini for a shortcut created for a Sharepoint 2003 CEPs provisioned folder:
			//[.ShellClassInfo]
			//CLSID2={0AFACED1-E828-11D1-9187-B532F1E9575D}
			//Flags=2
			//ConfirmFileOp=0

			try
			{
				iniFilePath = folderPath + "\\desktop.ini";

				// File.CreateText creates the file or overwrites an existing one.
				StreamWriter writer = File.CreateText(iniFilePath);
				writer.WriteLine("[.ShellClassInfo]");
				writer.WriteLine("CLSID2={0AFACED1-E828-11D1-9187-B532F1E9575D}");
				writer.WriteLine("Flags=2");
				writer.WriteLine("ConfirmFileOp=0");
				// The writer is closed here, before the Hidden and System attributes are set later
				// in CreateSPSShortcut.
				writer.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine("The process failed: {0}", e.ToString());
				throw new ApplicationException("Could not create the .ini file.", e);
			}
			return iniFilePath;
		}

		/// <summary>
		/// Adds Hidden and then System to the ini file. Each attribute is set only if it is
		/// missing. The method returns true or throws.
		/// </summary>
		static private bool SetIniFileAttributes(string iniFilePath)
		{
			try
			{
				// ini file must be marked as hidden
				if ((File.GetAttributes(iniFilePath) & FileAttributes.Hidden) != FileAttributes.Hidden)
				{
					// OR-ing the flag into the current attributes keeps any attributes the file
					// already has.
					File.SetAttributes(iniFilePath, File.GetAttributes(iniFilePath) | FileAttributes.Hidden);
				}

				// ini file must be marked system file
				if ((File.GetAttributes(iniFilePath) & FileAttributes.System) != FileAttributes.System)
				{
					// The attributes are read again here, so the Hidden flag set just above is
					// kept.
					File.SetAttributes(iniFilePath, File.GetAttributes(iniFilePath) | FileAttributes.System);
				}
			}
			catch (Exception e)
			{
				throw new ApplicationException("Could not set the .ini file attributes.", e);
			}
			return true;
		}

		/// <summary>
		/// Adds System to the folder. File.GetAttributes also works on directories, and Directory
		/// stays set because the flag is OR-ed in.
		/// </summary>
		static private bool SetFolderAttributes(string folderPath)
		{
			try
			{
				// folder must be marked system file
				if ((File.GetAttributes(folderPath) & FileAttributes.System) != FileAttributes.System)
				{
					File.SetAttributes(folderPath, File.GetAttributes(folderPath) | FileAttributes.System);
				}
			}
			catch (Exception e)
			{
				throw new ApplicationException("Could not set the folder attributes to System.", e);
			}
			return true;
		}

		/// <summary>
		/// Encodes with Encoding.Default, so the bytes depend on the platform's default encoding.
		/// </summary>
		static private byte[] ToByteArray(string data){
			return ToByteArray(data, System.Text.Encoding.Default);
		}

		static private byte[] ToByteArray(string data, Encoding encoding){
			if (data == null){
				// A null string is turned into an ApplicationException here instead of being
				// passed to the encoder; an empty string returns an empty array.
				throw new ApplicationException("Data is null; cannot convert to byte array");
			}
			return encoding.GetBytes(data);
		}
	}
}
