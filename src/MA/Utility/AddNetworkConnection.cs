using System.Runtime.InteropServices;

namespace MA.Utility
{
	/// <summary>
	/// Field order and types must stay as they are: the struct is passed by reference to mpr.dll,
	/// which reads it in this order.
	/// </summary>
	struct NETRESOURCE
	{
		public int dwScope;
		public int dwType;
		public int dwDisplayType;
		public int dwUsage;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string lpLocalName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string lpRemoteName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string lpComment;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string lpProvider;
	};



	class AddNetworkConnection
	{
		private const int RESOURCETYPE_ANY = 0;
		private const int CONNECT_INTERACTIVE = 0x00000008;
		private const int CONNECT_PROMPT = 0x00000010;
		private const int CONNECT_COMMANDLINE = 0x00000800;
		private const int CONNECT_CMD_SAVECRED = 0x00001000;

		/// <summary>
		/// The password comes before the user name, as in the native signature.
		/// </summary>
		[DllImport("mpr.dll", EntryPoint = "WNetAddConnection2W", CharSet = CharSet.Unicode)]
		private static extern int WNetAddConnection2(
			ref NETRESOURCE lpNetResource,
			string lpPassword,
			string lpUsername,
			int dwFlags);

		[DllImport("mpr.dll")]
		public static extern int WNetCancelConnection2(string lpName, int dwFlags, bool bForce);

		public void AddConnection(string remoteName, string username , string password)
		{
			NETRESOURCE nr;
			nr = new NETRESOURCE();
			nr.dwScope = 0;
			// 0 matches RESOURCETYPE_ANY.
			nr.dwType = 0;
			nr.dwDisplayType = 0;
			nr.dwUsage = 0;
			nr.lpLocalName = null;
			// An explicit terminator on top of the one the marshaller writes.
			nr.lpRemoteName = remoteName + '\x0000';
			nr.lpComment = null;
			nr.lpProvider = null;

			// The flags ask for the credentials to be saved. The return code is dropped, so this
			// method reports no failed connection.
			WNetAddConnection2(ref nr, password, username, CONNECT_COMMANDLINE | CONNECT_CMD_SAVECRED);
		}
	}
}
