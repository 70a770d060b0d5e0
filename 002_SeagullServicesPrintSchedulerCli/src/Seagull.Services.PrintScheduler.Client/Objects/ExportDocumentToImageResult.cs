namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// The result of exporting a document to an image.
    /// </summary>
    public class ExportDocumentToImageResult : PrintSchedulerResults
    {
    }
}
