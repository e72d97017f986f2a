/*
 * Shows a localized wait page in a WebBrowser, then sends a form POST to the given URL. The static
 * entry point creates a throwaway instance that hooks Navigated and loads the wait page. It then
 * pumps Windows messages until that event signals blockEvent, and unhooks the handler. The POST is
 * issued last and returns without waiting for its page to load.
 */
using System;
using System.Text;
using MA.Utility;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using System.IO;

namespace MA.UI
{
    public class BrowserControlNavigation
    {
        private System.Windows.Forms.WebBrowser webControl = null;
        /// <summary>
        /// Starts signaled; NavigateBlocking resets it before each navigation, so only a Navigated
        /// raised after that call ends the wait.
        /// </summary>
        private System.Threading.ManualResetEvent blockEvent = new ManualResetEvent(true);

        static string GetWaitUrl()
        {
            string fileUrl = MA.Utility.Paths.ProgramFolder +
                MA.Utility.Paths.DirectorySeparator +
                @"html" +
                MA.Utility.Paths.DirectorySeparator +
                @"BramevioWait";

            // Lookup order: the exact UI culture, then neutral cultures with the same two-letter
            // code, then any culture with that code, then the default page. For "de-AT", that is
            // BramevioWait.de-AT.html, then BramevioWait.de.html, then any de-* file, then
            // BramevioWait.html.
            string fileUrlCurrent = fileUrl + "." + System.Threading.Thread.CurrentThread.CurrentUICulture.Name + ".html";
            
            if(File.Exists(fileUrlCurrent))
            {
                return fileUrlCurrent;
            }
            
            string lang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            
            // The first culture in enumeration order whose file exists wins, so several matching
            // files are not ranked any further.
            foreach(CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                if(culture.TwoLetterISOLanguageName == lang)
                {
                    string fileUrlNeutralCultures = fileUrl + "." + culture.Name + ".html";
                    if(File.Exists(fileUrlNeutralCultures))
                    {
                        return fileUrlNeutralCultures;
                    }
                }
            }
            
            foreach(CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                if(culture.TwoLetterISOLanguageName == lang)
                {
                    string fileUrlAllCultures = fileUrl + "." + culture.Name + ".html";
                    if(File.Exists(fileUrlAllCultures))
                    {
                        return fileUrlAllCultures;
                    }
                }
            }
            
            // Returned without an existence check, as the last resort when no localized file was
            // found.
            return fileUrl + ".html";
        }
        
        
        private void webControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            blockEvent.Set();
        }
        
        private void DoNavigateViaPostShowTempURL(WebBrowser webControl, string url, string urlData)
        {
            this.webControl = webControl;
            webControl.Navigated += new WebBrowserNavigatedEventHandler(webControl_Navigated);
            NavigateBlocking(GetWaitUrl());
            // A new delegate instance still removes the earlier one, because delegates compare
            // equal by target and method.
            webControl.Navigated -= new WebBrowserNavigatedEventHandler(webControl_Navigated);
        }
        
        public static void NavigateViaPostShowTempURL(System.Windows.Forms.WebBrowser webControl, string url, string urlData)
        {
            new BrowserControlNavigation().DoNavigateViaPostShowTempURL(webControl, url, urlData);
            NavigateViaPost(webControl, url, urlData);
        }
        
        private void NavigateBlocking(string url)
        {
            blockEvent.Reset();
            webControl.Navigate(url);
            // Navigated is raised on this UI thread, so a plain wait would block it. Polling every
            // 10 ms with Application.DoEvents lets the event run and set blockEvent. The loop ends
            // only once Navigated fires.
            while (!blockEvent.WaitOne(10, true))
            {
                Application.DoEvents();
            }
        }
        public static void NavigateViaPost(System.Windows.Forms.WebBrowser webControl, string url, string urlData)
        {
            // The body is the raw UTF-8 bytes of urlData, so "a=1&b=2" becomes 7 bytes. No
            // encoding is applied here, so the caller supplies data that is already form-encoded.
            byte[] post = new UTF8Encoding().GetBytes(urlData);
            webControl.Navigate(url, "", post, "Content-Type: application/x-www-form-urlencoded\r\n");
        }
    }
}
