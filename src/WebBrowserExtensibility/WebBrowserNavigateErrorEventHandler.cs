/*
 * Event signature taking the sender and a WebBrowserNavigateErrorEventArgs, returning nothing.
 */
using System.Windows.Forms;

namespace WebBrowserExtensibility
{
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);
}
