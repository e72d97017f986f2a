/*
 * Posts a generation request to the purchase web service on the caller's thread and returns the
 * scratch code from the reply. It returns an empty string when the post throws WebException, the
 * reply has no resp line, resp is anything but "0", or no scratchcode line is present.
 */
using System.Collections.Generic;
using System.Net;

namespace MA.Model.Network
{
    class PurchaseGetPrefillCode : WebserviceRequestPoster
    {
        public string Get()
        {
            string postData = "a=gen";
            WebserviceURL = BuildConfiguration.PurchaseWebserviceURL;
            try
            {
                string ra = DoPost(postData, false);

                Dictionary<ServerResponseParameter, string> ResponseKeyValue = ParseResponse(ra);
                if (!ResponseKeyValue.ContainsKey(ServerResponseParameter.Response))
                {
                    return "";
                }
                if (ResponseKeyValue[ServerResponseParameter.Response] != "0")
                {
                    return "";
                }

                if (!ResponseKeyValue.ContainsKey(ServerResponseParameter.ScratchCode))
                {
                    return "";
                }

                return ResponseKeyValue[ServerResponseParameter.ScratchCode];
            }
            catch (WebException)
            {
                return "";
            }
        }
    }
}
