using System.Collections.Generic;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Stores the result of a QueryDocument action
    /// </summary>
    public class QueryDocumentResult : PrintSchedulerResults
    {
        /// <summary>
        /// Creates a new instance of QueryDocumentResult
        /// </summary>
        public QueryDocumentResult()
        {
            // Parameters starts empty rather than null, so callers can read it without a null
            // check.
            Parameters = new Dictionary<string, object>();
        }

        public Dictionary<string, object> Parameters { get; set; }
    }
}
