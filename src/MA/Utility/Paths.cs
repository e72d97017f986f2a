using System.Diagnostics;
using System.IO;

namespace MA.Utility
{
	public class Paths
	{
		public static string ProgramFolder
		{
			get
			{
				// The folder of the running executable, regardless of the current directory.
				return new FileInfo(Process.GetCurrentProcess().MainModule.FileName).DirectoryName;
			}
		}

		public static char DirectorySeparator
		{
			get
			{
				return System.IO.Path.DirectorySeparatorChar;
			}
		}


	}

}
