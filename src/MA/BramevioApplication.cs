using System;
using System.IO;
using MA.Model.Network;
using MA.Utility;

namespace MA
{
    /// <summary>
    /// Program-wide notifications, as delegate fields that any part may both subscribe to and
    /// raise, and the state the program keeps beside its configuration.
    /// </summary>
    public class BramevioApplication
    {
        private static BramevioApplication instance = new BramevioApplication();
        public static BramevioApplication Instance
        {
            get { return instance; }
        }

        public delegate void VoidDelegate();
        public delegate void AuthProblemDelegate(UserAuthError userAuthError);
        public delegate UserAuthError AuthProblemReturnDelegate();

        public VoidDelegate OnConfigurationAdvancedChanged;
        public AuthProblemDelegate OnAccountProblem;
        public AuthProblemReturnDelegate OnAccountProblemMustCheckNature;
        public VoidDelegate OnTrialToPurchasedTransition;
        public VoidDelegate RequestProgramClose;
        public VoidDelegate OnActiveStatusChanged;
        public VoidDelegate OnBackupReinitialized;
        public VoidDelegate OnProgramClosing;
        public VoidDelegate OnUploadProgress;

        private string StateFile
        {
            get { return Configuration.UserDataFolder + Paths.DirectorySeparator + "state.dat"; }
        }

        /// <summary>
        /// Tells every subscriber, then keeps whether the account had a problem, so that the next
        /// start still announces its recovery.
        /// </summary>
        public void ProgramClosing()
        {
            if (OnProgramClosing != null)
                OnProgramClosing();
            Serializer<bool>.Serialize(Configuration.AccountProblem, StateFile);
        }

        public void DeSerializeState()
        {
            Configuration.AccountProblem = Serializer<bool>.DeSerialize(StateFile);
        }

        public void InitializeUserDataFolder()
        {
            Directory.CreateDirectory(Configuration.UserDataFolder);
        }

        /// <summary>
        /// Connects the live drive with the account's login and keeps where it can be opened.
        /// </summary>
        public void CreateDavShortcut()
        {
            Configuration configuration = Configuration.Instance;
            configuration.DavNetworkLetter = NetworkShortcuts.CreateWebDAVShortcut(BuildConfiguration.DavURL, configuration.UserName,
                configuration.PassWord, configuration.DavNetworkLetter, Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
        }
    }
}
