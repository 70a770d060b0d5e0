using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace Seagull.Services.PrintScheduler.Contracts
{
    /// <summary>
    /// Members every Print Scheduler task has
    /// </summary>
    [DataContract]
    public abstract class PrintSchedulerTask
    {
        /// <summary>
        /// Unique id of the action that created the task
        /// </summary>
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// True to have error messages set the task to Failure
        /// </summary>
        [DataMember]
        public bool TreatErrorMessagesAsFailure { get; set; }

        /// <summary>
        /// The status the service reached with the task
        /// </summary>
        [DataMember]
        public PrintSchedulerTaskStatus PrintStatus { get; set; }

        /// <summary>
        /// The messages the service answered the task with
        /// </summary>
        [DataMember]
        public List<PrintSchedulerTaskMessage> Response { get; set; }
    }

    /// <summary>
    /// A task that prints a document
    /// </summary>
    [DataContract]
    public class PrintSchedulerPrintTask : PrintSchedulerTask
    {
        [DataMember]
        public string Document { get; set; }

        [DataMember]
        public string DocumentPassword { get; set; }

        [DataMember]
        public bool CloseDocumentAfterPrint { get; set; }

        [DataMember]
        public DocumentProperties DocumentProperties { get; set; }

        [DataMember]
        public bool SaveAfterPrint { get; set; }

        [DataMember]
        public PrintAction.SaveWhenPrintOption SaveAfterPrintOptions { get; set; }

        [DataMember]
        public PrintAction.SaveChangesPrintOption SaveChangesPrintOptions { get; set; }

        [DataMember]
        public int Timeout { get; set; }

        [DataMember]
        public string JobName { get; set; }

        [DataMember]
        public bool IsInteractiveTask { get; set; }

        [DataMember]
        public string InteractiveUserName { get; set; }

        [DataMember]
        public int MaximumRetriesOnEngineFailure { get; set; }
    }

    /// <summary>
    /// A task that runs a BTXML script
    /// </summary>
    [DataContract]
    public class PrintSchedulerBTXMLTask : PrintSchedulerTask
    {
        [DataMember]
        public bool CloseDocumentsAfterCompletion { get; set; }

        [DataMember]
        public string XMLScript { get; set; }

        /// <summary>
        /// The XML the script answered with
        /// </summary>
        [DataMember]
        public string XmlResponse { get; set; }

        [DataMember]
        public bool IsInteractiveTask { get; set; }

        [DataMember]
        public string InteractiveUserName { get; set; }

        [DataMember]
        public int MaximumRetriesOnEngineFailure { get; set; }

        [DataMember]
        public bool UseLegacyXMLProcessing { get; set; }

        [DataMember]
        public bool BypassCheckingAutomationFeatureWhenExportLabelToImage { get; set; }
    }

    /// <summary>
    /// A task that queries the parameters of a document
    /// </summary>
    [DataContract]
    public class PrintSchedulerGetDocumentTask : PrintSchedulerTask
    {
        /// <summary>
        /// The document file name
        /// </summary>
        [DataMember]
        public string Format { get; set; }

        [DataMember]
        public string DocumentPassword { get; set; }

        /// <summary>
        /// The requested parameter names; the service fills in their values
        /// </summary>
        [DataMember]
        public QueryDocumentParameters Paramaters { get; set; }
    }

    /// <summary>
    /// Members the tasks that export a document to images have
    /// </summary>
    [DataContract]
    public abstract class PrintSchedulerExportTask : PrintSchedulerTask
    {
        [DataMember]
        public bool CloseFormatAfterCompletion { get; set; }

        [DataMember]
        public string LabelFormatFileName { get; set; }

        [DataMember]
        public string DocumentPassword { get; set; }

        [DataMember]
        public ColorDepth ColorDepth { get; set; }

        [DataMember]
        public DocumentProperties DocumentProperties { get; set; }

        [DataMember]
        public ExportImage.ExportImageType ImageType { get; set; }

        [DataMember]
        public OverwriteOptions OverwriteOptions { get; set; }

        [DataMember]
        public ResolutionProperties Resolution { get; set; }

        [DataMember]
        public bool IsInteractiveTask { get; set; }

        [DataMember]
        public string InteractiveUserName { get; set; }

        [DataMember]
        public int MaximumRetriesOnEngineFailure { get; set; }
    }

    /// <summary>
    /// A task that exports a document to an image file
    /// </summary>
    [DataContract]
    public class PrintSchedulerExportFormatToImageTask : PrintSchedulerExportTask
    {
        /// <summary>
        /// The image file to write
        /// </summary>
        [DataMember]
        public string FileName { get; set; }
    }

    /// <summary>
    /// A task that exports the print preview of a document to image files
    /// </summary>
    [DataContract]
    public class PrintSchedulerExportPrintPreviewToImageTask : PrintSchedulerExportTask
    {
        /// <summary>
        /// The directory the images are written to
        /// </summary>
        [DataMember]
        public string Directory { get; set; }

        /// <summary>
        /// The template the image file names are made from
        /// </summary>
        [DataMember]
        public string fileNameTemplate { get; set; }

        [DataMember]
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// The pages to export, such as "1-3,8"; empty for all pages
        /// </summary>
        [DataMember]
        public string PageRange { get; set; }

        /// <summary>
        /// The number of image files written
        /// </summary>
        [DataMember]
        public int NumberOfPreviews { get; set; }
    }

    /// <summary>
    /// A message the service answers a task with
    /// </summary>
    [DataContract]
    public class PrintSchedulerTaskMessage
    {
        [DataMember]
        public string Category { get; set; }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public MessageSeverity Severity { get; set; }
    }

    /// <summary>
    /// The print setup and data source values of a document
    /// </summary>
    [DataContract]
    public class DocumentProperties
    {
        [DataMember]
        public string Printer { get; set; }

        [DataMember]
        public int SerialNumbers { get; set; }

        [DataMember]
        public int CopiesPerSerialNumber { get; set; }

        [DataMember]
        public string RecordRange { get; set; }

        [DataMember]
        public bool ReloadTextDatabaseFields { get; set; }

        [DataMember]
        public bool ReloadTextDatabaseFieldChanged { get; set; }

        [DataMember]
        public int StartingPosition { get; set; }

        [DataMember]
        public Dictionary<string, string> GlobalDataFields { get; set; }

        [DataMember]
        public Dictionary<string, string> NamedDataSourceFields { get; set; }

        [DataMember]
        public Dictionary<string, string> DataEntryFields { get; set; }

        [DataMember]
        public Dictionary<string, string> QueryPromptFields { get; set; }
    }

    /// <summary>
    /// The resolution of an exported image
    /// </summary>
    [DataContract]
    public class ResolutionProperties
    {
        [DataMember]
        public int DPI { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public ImageResolution ImageResolution { get; set; }
    }
}
