using System.Globalization;
using System.Threading;

namespace MA.UI
{
    static class Localization
    {
        /// <summary>
        /// Gives the calling thread the culture of the configuration, so texts come in the user's
        /// language; an unknown culture leaves the thread's own.
        /// </summary>
        public static void InitializeThreadCulture()
        {
            try
            {
                CultureInfo culture = new CultureInfo(Configuration.Instance.CultureID);
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
            }
            catch (System.ArgumentException)
            {
            }
        }
    }
}
