using System;

namespace MELRONIX.Utility
{
	/// <summary>
	/// Provides methods to format and convert byte values.
	/// </summary>
	public class UnitsFormatting
	{
		/// <summary>String that describes the kilobytes abbreviation.</summary>
		public static string KbString = "KB";

		/// <summary>String that describes the Mb abbreviation.</summary>
		public static string MbString = "MB";

		/// <summary> String that describes the Gb abbreviation.</summary>
		public static string GbString = "GB";

		/// <summary> String that describes the Byte abbreviation.</summary>
		public static string ByteString = "B";

		/// <summary>Number of bytes in a kilobyte (Kb).</summary>
		public const long KbBytes = 1024;

		/// <summary> Number of bytes in a megabyte (Mb).</summary>
		public const long MbBytes = 1048576;

		/// <summary> Number of bytes in a gigabyte (Gb).</summary>
		public const long GbBytes = 1073741824;


		/// <summary>
		/// Formats a byte amount to its formatted 
		/// byte string form:
		/// 
		/// 1023 = 1023 B
		/// 1024 = 1 KB
		/// 1048576 = 1 MB
		/// 1073741824 = 1 GB
		/// 
		/// 1040 = 1 KB
		/// and so on...
		/// 
		/// </summary>
		/// <param name="fileSize"></param>
		/// <returns></returns>
		public static string GetFileSizeFormatted(long fileSize)
		{
			// Thresholds are inclusive, so exactly 1024 bytes already counts as KB. Negative sizes
			// fall through to the byte branch, e.g. -5 gives "-5 B".
			if (fileSize >= UnitsFormatting.GbBytes)
			{
				double gb = ((double)fileSize / (double)UnitsFormatting.GbBytes);
				// ".#" keeps at most one fraction digit and drops it when zero: 1610612736 bytes
				// give "1.5 GB", 2147483648 give "2 GB". The separator follows the current
				// culture.
				return gb.ToString(".#") + " " + UnitsFormatting.GbString;
			}
			else if (fileSize >= UnitsFormatting.MbBytes)
			{
				double mb = ((double)fileSize / (double)UnitsFormatting.MbBytes);
				return mb.ToString(".#") + " " + UnitsFormatting.MbString;
			}
			else if (fileSize >= UnitsFormatting.KbBytes)
			{
				double kb = ((double)fileSize / (double)UnitsFormatting.KbBytes);
				return kb.ToString(".") + " " + UnitsFormatting.KbString;
			}
			else
				return fileSize.ToString() + " " + UnitsFormatting.ByteString;
		}


		/// <summary>
		/// Formats a bytes/sec (transfer speed) into
		/// its formatted speed string form:
		/// 
		/// (Same as GetFileSizeFormatted, but with "/s" appended to end.)
		/// </summary>
		/// <param name="speed"></param>
		/// <returns></returns>
		public static string GetTransferSpeedFormatted(long speed)
		{
			// Example: 1572864 gives "1.5 MB/s".
			return UnitsFormatting.GetFileSizeFormatted( speed ) + "/s";
		}

	}

}
