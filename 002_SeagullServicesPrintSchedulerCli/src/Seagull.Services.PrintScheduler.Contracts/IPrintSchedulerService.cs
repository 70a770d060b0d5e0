using System;
using System.ServiceModel;

namespace Seagull.Services.PrintScheduler.Contracts
{
    /// <summary>
    /// The Wcf contract of the BarTender Print Scheduler service
    /// </summary>
    [ServiceContract]
    public interface IPrintSchedulerService
    {
        /// <summary>
        /// Starts the print engines
        /// </summary>
        [OperationContract]
        void Start();

        /// <summary>
        /// Stops the print engines
        /// </summary>
        [OperationContract]
        void Stop(Int32 timeout, Boolean forceTerminate);

        /// <summary>
        /// Processes the supplied command line on the service machine
        /// </summary>
        [OperationContract]
        CommandLineTaskResponse ProcessCommandLine(CommandLineTaskRequest commandLineRequest);

        /// <summary>
        /// Schedules a BTXML script
        /// </summary>
        [OperationContract]
        BtBatchTaskResponse SubmitBtBatch(BtBatchTaskRequest request);

        /// <summary>
        /// Returns the BTXML task with the supplied id
        /// </summary>
        [OperationContract]
        BtBatchTaskResponse GetBtBatchTask(Guid taskId);

        /// <summary>
        /// Returns the state of the service and its print engines
        /// </summary>
        [OperationContract]
        PrintServiceInfo GetPrintServiceInfo();

        /// <summary>
        /// Schedules a document for printing
        /// </summary>
        [OperationContract]
        PrintTaskResponse Print(PrintTaskRequest request);

        /// <summary>
        /// Returns the print task with the supplied id
        /// </summary>
        [OperationContract]
        PrintTaskResponse GetPrintTask(Guid taskId);

        /// <summary>
        /// Schedules a query of a document's information
        /// </summary>
        [OperationContract]
        GetLabelInfoResponse RequestFormatInformation(GetLabelInfoRequest request);

        /// <summary>
        /// Returns the document query task with the supplied id
        /// </summary>
        [OperationContract]
        GetLabelInfoResponse GetFormatInformation(Guid id);

        /// <summary>
        /// Schedules the export of a document to an image
        /// </summary>
        [OperationContract]
        ExportFormatToImageResponse ExportFormatToImage(ExportFormatToImageRequest request);

        /// <summary>
        /// Returns the export task with the supplied id
        /// </summary>
        [OperationContract]
        ExportFormatToImageResponse GetExportedFormatImage(Guid id);

        /// <summary>
        /// Schedules the export of a document's print preview to images
        /// </summary>
        [OperationContract]
        ExportPrintPreviewToImageResponse ExportPrintPreviewToImages(ExportPrintPreviewToImageRequest request);

        /// <summary>
        /// Returns the print preview export task with the supplied id
        /// </summary>
        [OperationContract]
        ExportPrintPreviewToImageResponse GetExportedPrintPreviewImages(Guid id);

        /// <summary>
        /// Returns the printers of the service machine
        /// </summary>
        [OperationContract]
        GetPrintersResponse GetPrinters(GetPrintersRequest request);

        /// <summary>
        /// Returns the information of a printer
        /// </summary>
        [OperationContract]
        GetPrinterInfoResponse GetPrinterInfo(GetPrinterInfoRequest request);

        /// <summary>
        /// Returns the status of a task
        /// </summary>
        [OperationContract]
        PrintSchedulerTaskStatus GetTaskStatus(Guid taskId);

        /// <summary>
        /// Removes a task from the tracking system
        /// </summary>
        [OperationContract]
        void RemoveTask(Guid taskId);

        /// <summary>
        /// The configuration settings of the service
        /// </summary>
        ServiceSettingsContract ServiceSettings
        {
            [OperationContract]
            get;
            [OperationContract]
            set;
        }

        /// <summary>
        /// Applies a service settings document
        /// </summary>
        [OperationContract]
        LoadServiceSettingsDocumentResponse LoadServiceSettingsDocument(LoadServiceSettingsDocumentRequest request);
    }
}
