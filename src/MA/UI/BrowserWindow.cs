using System.Windows.Forms;

namespace MA.UI
{
    /// <summary>
    /// A window that shows a page of the service, reached by posting form data.
    /// </summary>
    class BrowserWindow : Form
    {
        /// <summary>
        /// A browser whose navigation wait can be ended when the window shuts down.
        /// </summary>
        private class Browser : WebBrowser
        {
            public void EndNavigation()
            {
                OnNavigated(new WebBrowserNavigatedEventArgs(Url));
            }
        }

        private Browser browser = new Browser();

        public BrowserWindow()
        {
            Text = ResourceText.ProgramName;
            ClientSize = new System.Drawing.Size(800, 600);
            browser.Dock = DockStyle.Fill;
            Controls.Add(browser);
        }

        /// <summary>
        /// Shows the wait page, then posts urlData to url (BrowserControlNavigation).
        /// </summary>
        public void Navigate(string url, string urlData)
        {
            BrowserControlNavigation.NavigateViaPostShowTempURL(browser, url, urlData);
        }

        /// <summary>
        /// Ends a navigation still waiting for its page, then closes the window.
        /// </summary>
        public void Shutdown()
        {
            browser.EndNavigation();
            Close();
        }
    }
}
