using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Web;
using MA.Utility;

namespace MA
{
    /// <summary>
    /// The user's settings, kept in UserDataFolder through Serializer. The password is written
    /// only encrypted.
    /// </summary>
    [Serializable]
    public class Configuration
    {
        /// <summary>
        /// Created with the type and replaced wholesale by DeSerialize, so a reference taken before
        /// loading keeps the old settings.
        /// </summary>
        private static Configuration instance = new Configuration();
        public static Configuration Instance
        {
            get { return instance; }
        }

        public static string UserDataFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Paths.DirectorySeparator + BuildConfiguration.ProgramNameNonLocalized; }
        }

        private static string FileName
        {
            get { return UserDataFolder + Paths.DirectorySeparator + "configuration.dat"; }
        }

        public static bool AccountProblem = false;
        public static int NumOfFailedAttemptsBeforeDeclareFailure = 5;

        public BackupStatistics BackupStatistics = new BackupStatistics();
        public BackupFoldersMap FoldersToBackup = new BackupFoldersMap();
        public BackupFoldersMap ExcludeFolders = new BackupFoldersMap();
        public bool BackupRemovableDevices = false;
        public string CultureID = CultureInfo.CurrentUICulture.Name;
        public string DavNetworkLetter = "";
        public Dictionary<string, int> ExtensionsLowered = new Dictionary<string, int>();
        public bool HotkeyDoubleModifier = false;
        public string HotkeyLetter = "Q";
        public int HttpTimeoutMs = 100000;
        public bool IsTrialUser = true;
        public Point MainFormLocation;
        public Size MainFormSize;
        public bool MainWindowMaximized;
        public string PC = Environment.MachineName;
        public string UserName = "";
        [NonSerialized]
        public string PassWord = "";
        private string encryptedPassword = "";
        public string ProxyUsername = "";
        public string ProxyPassword = "";
        public bool ShowingTipsPane = true;
        /// <summary>
        /// 0 (slowest) to 5 (fastest), or 99 for automatic.
        /// </summary>
        public int ThrottleManual = 99;
        public DateTime dateOfLastAccountStatusPrompt;
        public MELRONIX.Model.SchedulingInfoManaged Schedule = new MELRONIX.Model.SchedulingInfoManaged();

        public string LangParameter
        {
            get { return "lang=" + CultureID; }
        }

        private static MyEncryptor Encryptor
        {
            // The key is built from the Windows user name and machine name, so changing either
            // changes the key the password is stored under.
            get { return new MyEncryptor(Environment.UserName + "@" + Environment.MachineName); }
        }

        public void Serialize()
        {
            // PassWord is NonSerialized, so only this encrypted copy reaches the file; it must be
            // refreshed before every write.
            encryptedPassword = Encryptor.Encrypt(PassWord, false);
            Serializer<Configuration>.Serialize(this, FileName);
        }

        /// <summary>
        /// Throws FileNotFoundException when no configuration was saved yet.
        /// </summary>
        public void DeSerialize()
        {
            if (!File.Exists(FileName))
                throw new FileNotFoundException("No configuration", FileName);
            Configuration saved = Serializer<Configuration>.DeSerialize(FileName);
            if (saved == null)
                throw new InvalidDataException("Unreadable configuration: " + FileName);
            // The loaded object's PassWord was never written, so it is rebuilt here; an empty
            // stored value yields "" without calling the encryptor.
            saved.PassWord = saved.encryptedPassword.Length > 0 ? Encryptor.Encrypt(saved.encryptedPassword, true) : "";
            // Reached only when loading succeeded; a throw above leaves the current instance in
            // place.
            instance = saved;
        }

        /// <summary>
        /// The largest file a trial backs up; no limit (0) once the account is paid.
        /// </summary>
        public long GetFileLimit()
        {
            // 0 means no limit, not a zero-byte limit.
            return IsTrialUser ? BuildConfiguration.TrialVersionMaxBytes : 0;
        }

        /// <summary>
        /// The account's login as post data, for the pages of the service.
        /// </summary>
        public string GetUrlDataAuth()
        {
            // Both values are URL-encoded so that '&' or '=' in them cannot split the pairs, e.g.
            // "a&b" is sent as un=a%26b.
            return "un=" + HttpUtility.UrlEncode(UserName) + "&pw=" + HttpUtility.UrlEncode(PassWord) + "&" + LangParameter;
        }

        public string GetSenditURL()
        {
            // Ends with an empty path= so the caller appends the path.
            return GetUrlDataAuth() + "&path=";
        }

        public string GetUrlFileInfo()
        {
            return GetUrlDataAuth() + "&path=";
        }
    }
}
