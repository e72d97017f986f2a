using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace MA.Tests
{
    /// <summary>
    /// The stand-in service of stubs/server, started (once) by the test run; the program reaches it
    /// through its DevelServer setting (App.config).
    /// </summary>
    static class StandIn
    {
        public static string RepoRoot
        {
            get
            {
                string folder = Path.GetDirectoryName(typeof(StandIn).Assembly.Location);
                while (!File.Exists(Path.Combine(folder, "MA.csproj")))
                    folder = Path.GetDirectoryName(folder);
                return folder;
            }
        }

        public static string DataFolder
        {
            get { return Environment.GetEnvironmentVariable("MA_STUB_DATA") ?? Path.Combine(RepoRoot, "stubs", "server", "data"); }
        }

        private static bool started;

        /// <summary>
        /// Points the program's service at the stand-in on this machine (its DevelServer setting)
        /// before any test reads a URL; the test host's own config file is not the program's.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void PointAtStandIn()
        {
            MA.Properties.Settings.Default["DevelServer"] = "localhost/";
        }

        public static void Start()
        {
            if (started)
                return;
            Run("start");
            started = true;
        }

        /// <summary>
        /// As a user stops it (the service can't be reached); the next Start starts it again.
        /// </summary>
        public static void Stop()
        {
            Run("stop");
            started = false;
        }

        static void Run(string verb)
        {
            Process script = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(RepoRoot, "stubs", "server.sh") + "\" " + verb) { UseShellExecute = false });
            script.WaitForExit();
            if (script.ExitCode != 0)
                throw new InvalidOperationException("the stand-in service did not " + verb);
        }

        /// <summary>
        /// A test's own call to the stand-in (its /_test/ paths): accounts, cards, versions.
        /// </summary>
        public static string Post(string path, string form)
        {
            Start();
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString("https://localhost" + path, form);
            }
        }

        private static string Encode(string name)
        {
            StringBuilder encoded = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                char c = (char)b;
                bool plain = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '.' || c == '_' || c == '-';
                encoded.Append(plain ? c.ToString() : "%" + b.ToString("X2"));
            }
            return encoded.ToString();
        }

        /// <summary>
        /// Where the stand-in keeps an account's copy of a file.
        /// </summary>
        public static string StoredFile(string user, string path)
        {
            return Path.Combine(DataFolder, "accounts", Encode(user), "files", Encode(path));
        }
    }
}
