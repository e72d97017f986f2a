/*
 * Holds static build flags and builds the service URLs from a base host, an optional development
 * prefix taken from application settings, and a subdomain such as apps., dav. or ws. Static fields
 * are initialized in textual order, so HTTPS and HTTP must stay above the URL fields built from
 * them. If they were moved below, they would still be null and those URLs would lose their scheme.
 * BuildInfo sums up the active flags as a short string.
 */
namespace MA
{
    public class BuildConfiguration
    {
        public static int BuildNumber = 1927;
        public static string VersionNumber = "1.0.0";
        public static bool IgnoreHttpsCertificateWarning = false;
        public static bool DebuggingVeryFastUploading = false;
        public static bool InternalBuild = false;
        public static bool EnableTracing = false;

        internal static string BaseServer { get { return "cloudstore.example"; } }
        internal static string DevelopmentServerPrefix { get { return MA.Properties.Settings.Default.DevelServer; } }

        static string HTTPS = "https://";
        static string HTTP = "http://";

        /// <summary>
        /// The prefix is placed directly before the apps. subdomain with no separator, so any
        /// separator must be part of the setting itself.
        /// </summary>
        public static string BaseWebURL = HTTPS + DevelopmentServerPrefix + "apps." + BaseServer;
        public static string PurchaseWebserviceURL = BaseWebURL + "/b/";
        public static string FreetrialWebserviceURL = BaseWebURL + "/b/get-trial.php";
        public static string MemoTipsURL = BaseWebURL + "/tips/";
        /// <summary>
        /// Plain-HTTP twin of BaseWebURL, used for the connectivity check.
        /// </summary>
        public static string BaseWebURL_NoS = HTTP + DevelopmentServerPrefix + "apps." + BaseServer;

        public static string URLScratchcardHelp { get { return BaseWebURL + "/scratchcardhelp.php"; } }
        /// <summary>
        /// 2^30 bytes, which is 1 GiB.
        /// </summary>
        public static long TrialVersionMaxBytes = 1073741824;
        public static string SearchServer = BaseWebURL + "/s/";
        public static string RestoreServer = BaseWebURL + "/r/";
        public static string RestoreInstructionsURL = BaseWebURL + "/restoreInstructions.php";
        public static string CheckNewVersionURL = BaseWebURL + "?checknewversion";

        public static string SenditURL = BaseWebURL + "/d/sendit.php";
        public static string DavURL = HTTPS + DevelopmentServerPrefix + "dav." + BaseServer;

        /// <summary>
        /// These properties are recomputed on each read, whereas the fields keep the values fixed
        /// at type initialization.
        /// </summary>
        public static string WebserviceURL { get { return HTTPS + DevelopmentServerPrefix + "ws." + BaseServer; } }
        public static string WebserviceURLLogin { get { return HTTPS + DevelopmentServerPrefix + "apps." + BaseServer + "/l/l.php"; } }
        public static string WebserviceURLCreateScratch { get { return HTTPS + DevelopmentServerPrefix + "apps." + BaseServer + "/l/a_s.php"; } }

        public static string CheckConnectivityURL = BaseWebURL_NoS + "/checkconn.html";

        static public int InactivitySleepTime { get { return DebuggingVeryFastUploading ? 100 : 1000; } }

        public const int InitialStartupDelayMinutes = 5;

        public const int CrawlerRestartIntervalDays = 10;
        public const int CrawlerDelayStartAfterProgramStartMinutes = 15;

        public static string BuildInfo
        {
            get
            {
                string info = BuildNumber.ToString();
                // With build 1927, no prefix, and InternalBuild and EnableTracing set, the result
                // is 1927;Internal;Tracing. A prefix adds its Server text before the flags.
                if (DevelopmentServerPrefix.Length > 0)
                {
                    info += " Server: " + DevelopmentServerPrefix;
                }
                if (InternalBuild)
                {
                    info += ";Internal";
                }
                if (DebuggingVeryFastUploading)
                {
                    info += ";Accellerated";
                }
                if (IgnoreHttpsCertificateWarning)
                {
                    info += ";ICP";
                }
                if (EnableTracing)
                {
                    info += ";Tracing";
                }

                return info;
            }
        }
        public static string ProgramNameNonLocalized = "Bramevio";
    }
}
