namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// The result of a <see cref="GetPrinterInfoAction"/> <see cref="PrintSchedulerAction{TResult}.RunAsync"/> task.
    /// </summary>
    public class GetPrinterInfoResult : PrintSchedulerResults
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public string Port { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>The location.</value>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>The comment.</value>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public string Model { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetPrinterInfoResult" /> class.
        /// </summary>
        public GetPrinterInfoResult()
            : base()
        { }
    }
}
