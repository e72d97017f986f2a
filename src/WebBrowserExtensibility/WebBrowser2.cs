using System;
using System.Windows.Forms;

namespace WebBrowserExtensibility
{
    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        public string Url;
        public int StatusCode;
        public bool Cancel;

        public WebBrowserNavigateErrorEventArgs(string url, int statusCode)
        {
            Url = url;
            StatusCode = statusCode;
        }
    }

    /// <summary>
    /// A WebBrowser that tells when a page could not be loaded.
    /// </summary>
    public class WebBrowser2 : WebBrowser
    {
        public event WebBrowserNavigateErrorEventHandler NavigateError;

        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            // An event with no subscribers is null, so it is tested first; invoking it unchecked
            // would throw NullReferenceException.
            if (NavigateError != null)
                NavigateError(this, e);
        }
    }
}
