using System.Collections.Generic;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// A set of named parameters used when querying a document.
    /// </summary>
    public class QueryDocumentParameters : Dictionary<string, object>
    {
        /// <summary>
        /// Adds a parameter name with no value.
        /// </summary>
        /// <param name="key">The name of the parameter.</param>
        public void Add(string key)
        {
            // The value is null. A duplicate key throws ArgumentException, and a null key throws
            // ArgumentNullException.
            base.Add(key, null);
        }
    }
}
