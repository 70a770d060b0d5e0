using System.Collections.Generic;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Contains the result of a GetPrinters action
    /// </summary>
    public class GetPrintersResult : PrintSchedulerResults
    {
        /// <summary>
        /// Gets or sets a list of printers on the server
        /// </summary>
        public List<string> Printers { get; set; }
    }
}
