namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Represents a command message as either Information, Warning, or Error.
    /// </summary>
    public class ActionMessage
    {
        /// <summary>
        /// An enumeration defining the possible message severities.
        /// </summary>
        public enum MessageSeverity
        {
            /// <summary>
            /// Values rise with severity, so Error is greater than Warning and Warning is greater
            /// than Information. An unset Severity defaults to Information (0). The shown actions
            /// set Category to "Print Scheduler" or "PrintAction" and ID to 0 for client-side
            /// errors.
            /// </summary>
            Information = 0,
            Warning = 1,
            Error = 2
        }

        /// <summary>
        /// Gets or sets the category of message. This field is required and cannot be null or empty.
        /// This field is not used internally by Print Scheduler.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the message ID. This is 0 unless the exception is a BarTenderCommandException,
        /// in which case it contains the error message ID that came directly from BarTender's SDK.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the severity of the message.
        /// </summary>
        public MessageSeverity Severity { get; set; }

        /// <summary>
        /// Gets or sets the text of the message.
        /// </summary>
        public string Text { get; set; }
    }
}
