using System.Text;
using System.Web;

namespace MA.Model.Network
{
    /// <summary>
    /// Builds form post data, name=value pairs joined by '&', with the values URL-encoded.
    /// </summary>
    class HttpPost
    {
        private StringBuilder request = new StringBuilder();
        private bool firstParameter = true;

        /// <summary>
        /// With false, the next parameter is preceded by '&', to follow data already written.
        /// </summary>
        public void SetFirstParameter(bool first)
        {
            firstParameter = first;
        }

        public void AddParameter(string name, string value)
        {
            if (!firstParameter)
                request.Append('&');
            firstParameter = false;
            request.Append(name).Append('=').Append(HttpUtility.UrlEncode(value));
        }

        public string GetRequest()
        {
            return request.ToString();
        }
    }

    static class CheckConnectivity
    {
        /// <summary>
        /// True when the plain-HTTP page of the service answers.
        /// </summary>
        public static bool Check()
        {
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(BuildConfiguration.CheckConnectivityURL);
                request.Timeout = 10000;
                using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == System.Net.HttpStatusCode.OK;
                }
            }
            catch (System.Net.WebException)
            {
                return false;
            }
        }
    }
}
