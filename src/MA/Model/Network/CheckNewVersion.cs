using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using MA.UI;

namespace MA.Model.Network
{
    /// <summary>
    /// Asks the service for the newest build and offers its download when it is newer than
    /// BuildConfiguration.BuildNumber. The reply holds resp (the newest build number), url (its
    /// download) and action ("force" when the upgrade is required).
    /// </summary>
    class CheckNewVersion : WebserviceRequestPoster
    {
        public CheckNewVersionOrigin checkOrigin;
        /// <summary>
        /// Offer only an upgrade the service requires.
        /// </summary>
        public bool PromptOnlyForcedUpgrade;
        /// <summary>
        /// The user asked: also say when the program is up to date.
        /// </summary>
        public bool ForceCheck;

        private string downloadURL = "";
        private bool forcedUpgrade;
        /// <summary>
        /// The post failed: the service was not reached, which is no answer about the version.
        /// </summary>
        private bool unreachable;

        public CheckNewVersion()
        {
            WebserviceURL = BuildConfiguration.CheckNewVersionURL;
        }

        /// <summary>
        /// Runs in the background, so that a slow service never holds the window.
        /// </summary>
        public void Check()
        {
            Thread thread = new Thread(DoCheck);
            thread.IsBackground = true;
            thread.Start();
        }

        private void DoCheck()
        {
            if (FetchUpdate())
            {
                if (forcedUpgrade || !PromptOnlyForcedUpgrade)
                {
                    if (MessageBox.Show(ResourceText.NewVersionAvailable, ResourceText.ProgramName, MessageBoxButtons.YesNo) == DialogResult.Yes)
                        BramevioController.Instance.LaunchWebURL(downloadURL);
                }
            }
            else if (ForceCheck)
            {
                MessageBox.Show(unreachable ? EventLog.GetResultCodeString(ResultCode.NoInternet, ErrorLevel.Yellow) : ResourceText.NoNewVersion, ResourceText.ProgramName);
            }
            Dispose();
        }

        /// <summary>
        /// True when the service offers a build newer than this one; false also when it could not be
        /// reached.
        /// </summary>
        internal bool FetchUpdate()
        {
            Dictionary<ServerResponseParameter, string> reply;
            try
            {
                reply = ParseResponse(DoPost("a=ver&origin=" + checkOrigin + GetPostRequestUserInfo(), false));
            }
            catch (WebException e)
            {
                Logger.Instance.log("Error checking for a new version: " + e.Message);
                unreachable = true;
                return false;
            }
            int newestBuild;
            if (!reply.ContainsKey(ServerResponseParameter.Response) || !int.TryParse(reply[ServerResponseParameter.Response], out newestBuild))
                return false;
            reply.TryGetValue(ServerResponseParameter.DeploymentURL, out downloadURL);
            forcedUpgrade = reply.ContainsKey(ServerResponseParameter.Action) && reply[ServerResponseParameter.Action] == "force";
            return newestBuild > BuildConfiguration.BuildNumber;
        }
    }
}
