namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// The Bartender 9.0 and later XML response from Print Scheduler.
    /// </summary>
    public class BtXmlResult : PrintSchedulerResults
    {
        /// <summary>
        /// Gets or sets the xml response string.
        /// </summary>
        public string XmlResponse { get; set; }
    }
}
