namespace MELRONIX
{
	/// <summary>
	/// Dynamic build configuration.
	/// </summary>
	public class BuildConfiguration
	{
		/// <summary>
		/// Set to true to ignore insecure
		/// https certificates.
		/// </summary>
		public static bool IgnoreHttpsCertificateWarning = false;


		/// <summary>
		/// Set to true for speed debugging.
		/// </summary>
		public static bool DebuggingVeryFastUploading = false;


		/// <summary>
		/// Set this to Debug when using Visual Studio.
		/// </summary>
		public static bool InternalBuild = false;


		public static bool EnableTracing = false;

		public static string HTTPS = "https://";

		public static string HTTP = "http://";

		public static string DevelopmentServerPrefixSetting = "";

		public static string BaseAPPS = "apps";

		public static string BaseServer
		{
			get
			{
				return "onlinebackup.example";
			}
		}

		public static string DevelopmentServerPrefix
		{
			get
			{
				return DevelopmentServerPrefixSetting;
			}
		}

		/// <summary>
		/// Field initializers run once, in textual order, so this and every URL built from it keep
		/// the prefix read at type load. A later change to DevelopmentServerPrefixSetting reaches
		/// only the getters such as WebserviceURL. The setting must stay declared above this line,
		/// or the prefix is silently dropped.
		/// </summary>
		public static string BaseWebURL = HTTPS + DevelopmentServerPrefix + BaseAPPS + "." + BaseServer;

		public static string PurchaseWebserviceURL = BaseWebURL + "/b/";

		public static string FreetrialWebserviceURL = BaseWebURL + "/b/get-trial.php";

		public static string MemoTipsURL = BaseWebURL + "/tips/";
		
		public static string BaseWebURL_NoS = HTTP + DevelopmentServerPrefix + BaseAPPS + "." + BaseServer;

		/// <summary>
		/// Multiplied in int before widening to long; 1073741824 fits, but one more factor of two
		/// would overflow.
		/// </summary>
		public static long TrialVersionMaxBytes = 1024 * 1024 * 1024;

		public static string SearchServer = BaseWebURL + "/s/";

		public static string RestoreServer = BaseWebURL + "/r/";

		public static string RestoreInstructionsURL = BaseWebURL + "/restoreInstructions.php";

		public static string CheckNewVersionURL = BaseWebURL + "/b/versionnum.php";

		public static string ClientDownloadURL()
		{
			// ProgramNameNonLocalized is read at call time, so its later declaration does not
			// matter here.
			return BaseWebURL_NoS + "/Setup" + ProgramNameNonLocalized + ".exe";
		}

		public static string SenditURL = BaseWebURL + "/d/sendit.php";

		public static string DavURL = HTTPS + DevelopmentServerPrefix + "dav." + BaseServer;

		/// <summary>
		/// Plain http, like BaseWebURL_NoS, unlike the https endpoints.
		/// </summary>
		public static string CheckConnectivityURL = BaseWebURL_NoS  + "/checkconn.html";

		public static string URLScratchcardHelp
		{
			get
			{
				return BaseWebURL + "/scratchcardhelp.php";
			}
		}


		public static string WebserviceURL
		{
			get
			{
				return (HTTPS + DevelopmentServerPrefix + "ws." + BaseServer);
			}
		}

		public static string WebserviceURLLogin
		{
			get
			{
				return (HTTPS + DevelopmentServerPrefix + BaseAPPS + "." + BaseServer) + "/l/l.php";
			}
		}

		public static string WebserviceURLCreateScratch
		{
			get
			{
				return (HTTPS + DevelopmentServerPrefix + BaseAPPS + "." + BaseServer) + "/l/a_s.php";
			}
		}

		public static string ProgramNameNonLocalized = "Bramevio";

		/// <summary>
		/// Returns the amount (in milliseconds) that programs should
		/// wait before retrying a request.
		/// </summary>
		public static int InactivitySleepTime
		{
			get
			{
				if (!DebuggingVeryFastUploading)
					return 1000;
				else
					return 100;
			}
		}


		/// <summary>
		/// Returns a string containing build information.
		/// For example, if the build contains debugging options,
		/// the string will reflect it. 
		/// </summary>
		/// <returns></returns>
		public static string BuildInfo( int BuildNumber )
		{
			string s = BuildNumber.ToString();
			// Example: build 512, prefix "dev." and InternalBuild give "512 Server:
			// dev.;Internal".
			if (DevelopmentServerPrefix.Length > 0)
				s = s + " Server: " + DevelopmentServerPrefix;
			if (InternalBuild)
				s += ";Internal";
			if (DebuggingVeryFastUploading)
				s += ";Accellerated";
			if (IgnoreHttpsCertificateWarning)
				s += ";ICP";
			if (EnableTracing)
				s += ";Tracing";
			return s;
		}

		public const int InitialStartupDelayMinutes = 5;

		public const int CrawlerRestartIntervalDays = 10;

		public const int CrawlerDelayStartAfterProgramStartMinutes = 15;
	}

}
