using System;
using System.Collections.Generic;
using System.IO;

namespace MA.Utility
{
	class CreateFolderShortcut
	{
		const int urlCutoff = 44;
		const string siteName = "Bramevio Online Files";

		/// <summary>
		/// Builds a folder holding a Desktop.ini and a target.lnk that carries siteURL. Always
		/// returns true; I/O failures surface as exceptions.
		/// </summary>
		public static bool Create( string siteURL,
								   string strDavShortcutLocationPath )
		{
			string strCompleteFolderPath = strDavShortcutLocationPath +  Path.DirectorySeparatorChar + siteName;
			// Deletes any existing folder of that name with all its contents, so every call starts
			// empty and the CreateNew below cannot meet an old file.
			CheckDirExists(strCompleteFolderPath);

			CreateINIFile(strCompleteFolderPath + Path.DirectorySeparatorChar + "Desktop.ini");

			CreateLinkFile(strCompleteFolderPath + Path.DirectorySeparatorChar + "target.lnk", siteURL);

			// The read-only mark is set last, after both files are written; the shell reads a
			// folder's Desktop.ini only when the folder is read-only or system.
			File.SetAttributes(strCompleteFolderPath, FileAttributes.ReadOnly);

			return true;
		}

		private static void CreateLinkFile(string path, string siteURL)
		{
			List<byte> bytes = new List<byte>();
			bytes.Add(0x4c);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0x01);
			bytes.Add(0x14);
			bytes.Add(0x02);
			bytes.Add(0x00);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0xc0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0x46);
			bytes.Add(0x81);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0x01);
			bytes.Add(0x00);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0xff);

			// A URL over 44 characters changes this flag byte and the one after the next block.
			int URLlength = siteURL.Length;
			if (URLlength > urlCutoff)
				bytes.Add(1);
			else
				bytes.Add(0);

			// Hdr3
			bytes.Add(0x14);
			bytes.Add(0x00);
			bytes.Add(0x1f);
			bytes.Add(0x50);
			bytes.Add(0xe0);
			bytes.Add(0x4f);
			bytes.Add(0xd0);
			bytes.Add(0x20);
			bytes.Add(0xea);
			bytes.Add(0x3a);
			bytes.Add(0x69);
			bytes.Add(0x10);
			bytes.Add(0xA2);
			bytes.Add(0xd8);
			bytes.Add(0x08);
			bytes.Add(0x00);
			bytes.Add(0x2b);
			bytes.Add(0x30);
			bytes.Add(0x30);
			bytes.Add(0x9d);

			// ITEMIDLIST 
			bytes.Add(0x14);
			bytes.Add(0x00);
			bytes.Add(0x2e);
			bytes.Add(0x00);
			bytes.Add(0x00);
			bytes.Add(0xdf);
			bytes.Add(0xea);
			bytes.Add(0xbd);
			bytes.Add(0x65);
			bytes.Add(0xc2);
			bytes.Add(0xd0);
			bytes.Add(0x11);
			bytes.Add(0xbc);
			bytes.Add(0xed);
			bytes.Add(0x00);
			bytes.Add(0xA0);
			bytes.Add(0xC9);
			bytes.Add(0x0a);
			bytes.Add(0xb5);
			bytes.Add(0x0f);
			bytes.Add(0xa4);

			if (URLlength > urlCutoff)
				bytes.Add(1);
			else
				bytes.Add(0);

			// HDR 
			bytes.Add(0x4c);
			bytes.Add(0x50);
			bytes.Add(0);
			bytes.Add(0x01);
			bytes.Add(0x42);
			bytes.Add(0x57);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0x10);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			// Each string is written as a one-byte length, then a zero and the low byte of each
			// character: "ab" gives 02 00 61 00 62. A length over 255 keeps only its low byte.
			int siteLength = siteName.Length;
			bytes.Add((byte)siteLength);
			for (int i = 0; i < siteLength; i++)
			{
				bytes.Add(0);
				bytes.Add((byte)siteName[i]);
			}
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add((byte)URLlength);
			for (int i = 0; i < siteURL.Length; i++)
			{
				bytes.Add(0);
				bytes.Add((byte)siteURL[i]);
			}
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);

			// CreateNew throws if the file already exists.
			using (FileStream stream = new FileStream(path, FileMode.CreateNew))
			{
				foreach (byte b in bytes)
				{
					stream.WriteByte(b);
				}
			}
		}

		private static void CreateINIFile(string path)
		{
			// An existing Desktop.ini is kept as it is.
			if (File.Exists(path))
				return;

			using (StreamWriter writer = new StreamWriter(path, false))
			{
				writer.WriteLine("[.ShellClassInfo]");
				writer.WriteLine("CLSID2={0AFACED1-E828-11D1-9187-B532F1E9575D}");
				writer.WriteLine("Flags=2");
				writer.WriteLine("ConfirmFileOp=0");
			}

			// Hidden and system, so it stays out of the folder's normal listing.
			File.SetAttributes(path, FileAttributes.Hidden | FileAttributes.System);
		}



		#region strip down:

		private static void CheckDirExists( string dirPath )
		{
			// The read-only mark is cleared first so the delete is not refused; XOR clears it here
			// because the bit is known to be set.
			if (Directory.Exists(dirPath))
			{
				// Check to see if it is read-only.
				if ((File.GetAttributes(dirPath) & FileAttributes.ReadOnly) > 0)
				{
					// Make it non-read-only.
					File.SetAttributes(dirPath, File.GetAttributes(dirPath) ^ FileAttributes.ReadOnly);
				}

				// Recursive: everything under the folder goes.
				Directory.Delete(dirPath, true);
			}

			Directory.CreateDirectory(dirPath);
		}

		#endregion
	}

}
