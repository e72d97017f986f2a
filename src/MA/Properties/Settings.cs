using System.Configuration;

namespace MA.Properties
{
    /// <summary>
    /// The program's settings, read from its .config file. DevelServer, when set (for example
    /// "localhost/"), goes in front of every host name of the service.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string DevelServer
        {
            get { return (string)this["DevelServer"]; }
        }
    }
}
