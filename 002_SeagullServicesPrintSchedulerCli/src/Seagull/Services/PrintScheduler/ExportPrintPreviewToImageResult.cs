namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// The result of a <see cref="ExportPrintPreviewToImageAction"/> <see cref="PrintSchedulerAction{TResult}.RunAsync"/> task.
    /// </summary>
    public class ExportPrintPreviewToImageResult : PrintActionResult
    {
        /// <summary>
        /// Gets the number of image files exported to the disk.
        /// </summary>
        public int NumberOfPreviews { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportPrintPreviewToImageResult"/> class.
        /// </summary>
        public ExportPrintPreviewToImageResult()
            : base()
        { }
    }
}
