using System;

namespace Seagull.Framework.Services.Host
{
    /// <summary>
    /// Values the Wcf host stores in the application domain
    /// </summary>
    public static class WcfDomainCache
    {
        /// <summary>
        /// Returns the value stored under the key, or null when there is none
        /// </summary>
        public static object GetValue(string key)
        {
            return AppDomain.CurrentDomain.GetData(key);
        }
    }
}
