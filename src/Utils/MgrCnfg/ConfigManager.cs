using System.Configuration;

namespace IXVEVO.Vision.Utils.MgrCnfg
{
    /// <summary>
    /// Reads the program's settings from VALNOREN.dll.config, whoever hosts the assembly.
    /// </summary>
    public static class ConfigManager
    {
        /// <summary>
        /// The appSettings value of key, or an empty string when it is not set.
        /// </summary>
        public static string GetAppSettings(string key)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(ConfigManager).Assembly.Location);
            KeyValueConfigurationElement setting = config.AppSettings.Settings[key];
            return setting == null ? string.Empty : setting.Value;
        }
    }
}
