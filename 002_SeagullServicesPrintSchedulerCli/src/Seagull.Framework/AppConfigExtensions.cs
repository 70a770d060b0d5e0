using System;
using System.Configuration;
using System.Globalization;

namespace Seagull.Framework.Extensions
{
    /// <summary>
    /// Reads the appSettings of the .config file
    /// </summary>
    public static class AppConfigExtensions
    {
        /// <summary>
        /// Returns the appSettings value of the key converted to T, or the default value when the key is not set
        /// </summary>
        public static T Get<T>(string key, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (value == null)
            {
                return defaultValue;
            }

            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
