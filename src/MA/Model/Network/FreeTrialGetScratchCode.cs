/*
 * Requests a free-trial code from the trial web service on a background thread and keeps a count
 * of past trial requests in the current user's registry. Get clears Completed and Response and
 * starts DoGet on a new thread. Callers poll Completed, which DoGet sets in a finally block
 * whether the post succeeded, failed with WebException or threw anything else. The raw reply is
 * stored unparsed in Response, and the stored count is sent with each request and raised after
 * each successful one.
 */
using System.Threading;
using System.Net;

namespace MA.Model.Network
{
    class FreeTrialGetScratchcode : WebserviceRequestPoster
    {
        public bool Completed = false;

        public string Response = "";

        private string RegKey = @"Software\Bramevio.com";

        private void SetPastTrialsCount(int count)
        { 
            Microsoft.Win32.RegistryKey key;
            // CreateSubKey opens the key or creates it when absent, so the first successful
            // request leaves TrialCount at 1.
            key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegKey);

            if (key == null)
            {
                return ;
            }
            key.SetValue("TrialCount", count);
        }

        private int GetPastTrialsCount()
        {
            Microsoft.Win32.RegistryKey key;
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegKey);

            if (key == null)
            {
                return 0;
            }
            object ret = key.GetValue("TrialCount");

            if (ret == null)
            {
                return 0;
            }

            // The direct cast relies on the value having been written as an int by
            // SetPastTrialsCount; a value of another type would make it throw.
            return (int)ret;
        }
        
        private void DoGet()
        {
            try
            {
                string postData = "a=gen";
                postData += "&pasttrials=" + GetPastTrialsCount();

                string ra = "0";
                WebserviceURL = BuildConfiguration.FreetrialWebserviceURL;
                try
                {
                    ra = DoPost(postData, false);
                    Response = ra;
                }
                catch (WebException ex)
                {
                    Logger.Instance.log(ex.ToString());
                    return;
                }

                // Reached only when the post returned; on WebException the early return skips it,
                // so failed attempts are not counted. A stored 2 is sent as pasttrials=2 and then
                // becomes 3.
                SetPastTrialsCount(GetPastTrialsCount() + 1);
            }
            finally
            {
                Completed = true;
            }
        }

        public void Get()
        {
            Completed = false;
            Response = "";
            Thread th = new Thread(DoGet);
            th.Start();
        }
    }
}
