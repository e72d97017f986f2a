/*
 * Posts a request body to a URL the caller gives, through the inherited poster, and returns the
 * response text. When a WebException occurs it returns a localized server error message instead.
 */
using MA;
using MA.Utility;
using MA.Model;


namespace MA.Model.Network
{
    internal class RequestHtmlPageViaPost : MA.WebserviceRequestPoster
    {
        public static string GetHtmlPage(string urlPost, string postRequest)
        {
            return new RequestHtmlPageViaPost().DoGet(urlPost, postRequest);
        }

        string DoGet(string urlPost, string postRequest)
        {
            // Must be set before DoPost so that the post goes to the caller's URL.
            WebserviceURL = urlPost;

            try
            {
                MA.Utility.Debug.WriteLine("Posting: " + postRequest);
                return DoPost(postRequest, false);
            }
            catch (System.Net.WebException)
            {
                return MA.UI.ResourceText.ServerErrorMessage;
            }
        }
    }
}
