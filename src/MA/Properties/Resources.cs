using System.Drawing;
using System.Globalization;
using System.Resources;

namespace MA.Properties
{
    /// <summary>
    /// The images and icons of Resources.resx.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Created on first use and then kept; every lookup below goes through it.
        /// </summary>
        private static ResourceManager resourceManager;
        /// <summary>
        /// Never assigned, so it stays null and GetObject uses the thread's current UI culture.
        /// </summary>
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The base name must match the embedded resource's full name, or lookups throw
                // MissingManifestResourceException.
                if (resourceManager == null)
                    resourceManager = new ResourceManager("MA.Properties.Resources", typeof(Resources).Assembly);
                return resourceManager;
            }
        }

        /// <summary>
        /// GetObject returns null for a name missing from the resources, and the cast passes that
        /// null on; an entry of another type makes the cast throw.
        /// </summary>
        internal static Bitmap play_pause24x24 { get { return (Bitmap)ResourceManager.GetObject("play_pause24x24", resourceCulture); } }
        internal static Bitmap play24x24 { get { return (Bitmap)ResourceManager.GetObject("play24x24", resourceCulture); } }
        internal static Bitmap Info16x16 { get { return (Bitmap)ResourceManager.GetObject("Info16x16", resourceCulture); } }
        internal static Bitmap ImageEmpty { get { return (Bitmap)ResourceManager.GetObject("ImageEmpty", resourceCulture); } }
        internal static Bitmap Firefox_Setup_2_0_0_11 { get { return (Bitmap)ResourceManager.GetObject("Firefox_Setup_2_0_0_11", resourceCulture); } }
        internal static Bitmap foto { get { return (Bitmap)ResourceManager.GetObject("foto", resourceCulture); } }
        internal static Bitmap documenti { get { return (Bitmap)ResourceManager.GetObject("documenti", resourceCulture); } }
        internal static Bitmap configuration { get { return (Bitmap)ResourceManager.GetObject("configuration", resourceCulture); } }
        internal static Bitmap options { get { return (Bitmap)ResourceManager.GetObject("options", resourceCulture); } }
        internal static Icon notifyInactive { get { return (Icon)ResourceManager.GetObject("notifyInactive", resourceCulture); } }
        internal static Icon notifyError { get { return (Icon)ResourceManager.GetObject("notifyError", resourceCulture); } }
    }
}
