/*
 * Request and response data contracts passed through IPrintSchedulerService. Each scheduling
 * operation takes a request that wraps one task and answers with a PrintSchedulerTaskResponse
 * subclass whose task member has the same task type, so the task can come back with PrintStatus
 * and Response filled in. The response ID is the Guid that the matching Get operation,
 * GetTaskStatus and RemoveTask take. The printer, settings-document, command-line and service-info
 * messages do not derive from that base class and carry their own result members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Seagull.Services.PrintScheduler.Contracts
{
    /// <summary>
    /// Members every answer about a task has
    /// </summary>
    [DataContract]
    public abstract class PrintSchedulerTaskResponse
    {
        /// <summary>
        /// Id of the task; empty when the service did not accept the request
        /// </summary>
        [DataMember]
        public Guid ID { get; set; }

        /// <summary>
        /// Message of the exception the task ended with, if any
        /// </summary>
        [DataMember]
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// Code of the print engine error behind ExceptionMessage; the enum is declared on
        /// ActionException, not in this namespace.
        /// </summary>
        [DataMember]
        public ActionException.PrintEngineExceptionErrorCode PrintEngineExceptionErrorCode { get; set; }
    }

    /// <summary>
    /// Sent to Print; PrintTaskResponse.PrintTask has the same type, so the task can be answered
    /// with its status and messages.
    /// </summary>
    [DataContract]
    public class PrintTaskRequest
    {
        [DataMember]
        public PrintSchedulerPrintTask Task { get; set; }
    }

    [DataContract]
    public class PrintTaskResponse : PrintSchedulerTaskResponse
    {
        [DataMember]
        public PrintSchedulerPrintTask PrintTask { get; set; }
    }

    [DataContract]
    public class BtBatchTaskRequest
    {
        [DataMember]
        public PrintSchedulerBTXMLTask BtBatchTask { get; set; }
    }

    /// <summary>
    /// Answered by SubmitBtBatch and GetBtBatchTask; the task it carries holds the script's reply
    /// in XmlResponse.
    /// </summary>
    [DataContract]
    public class BtBatchTaskResponse : PrintSchedulerTaskResponse
    {
        [DataMember]
        public PrintSchedulerBTXMLTask BtBatchTask { get; set; }
    }

    [DataContract]
    public class GetLabelInfoRequest
    {
        [DataMember]
        public PrintSchedulerGetDocumentTask Task { get; set; }
    }

    /// <summary>
    /// The task it carries holds the queried parameter values in its Paramaters member.
    /// </summary>
    [DataContract]
    public class GetLabelInfoResponse : PrintSchedulerTaskResponse
    {
        [DataMember]
        public PrintSchedulerGetDocumentTask Task { get; set; }
    }

    [DataContract]
    public class ExportFormatToImageRequest
    {
        [DataMember]
        public PrintSchedulerExportFormatToImageTask ExportFormatToImageTask { get; set; }
    }

    [DataContract]
    public class ExportFormatToImageResponse : PrintSchedulerTaskResponse
    {
        [DataMember]
        public PrintSchedulerExportFormatToImageTask ExportFormatToImageTask { get; set; }
    }

    [DataContract]
    public class ExportPrintPreviewToImageRequest
    {
        [DataMember]
        public PrintSchedulerExportPrintPreviewToImageTask ExportPrintPreviewToImageTask { get; set; }
    }

    [DataContract]
    public class ExportPrintPreviewToImageResponse : PrintSchedulerTaskResponse
    {
        [DataMember]
        public PrintSchedulerExportPrintPreviewToImageTask ExportPrintPreviewToImageTask { get; set; }
    }

    /// <summary>
    /// Has no members: GetPrinters needs no input, but the operation still takes a request object.
    /// </summary>
    [DataContract]
    public class GetPrintersRequest
    {
    }

    /// <summary>
    /// Not derived from PrintSchedulerTaskResponse: the printer list is answered directly, with no
    /// task ID, and a failure shows only in ExceptionMessage.
    /// </summary>
    [DataContract]
    public class GetPrintersResponse
    {
        [DataMember]
        public List<string> Printers { get; set; }

        [DataMember]
        public string ExceptionMessage { get; set; }
    }

    [DataContract]
    public class GetPrinterInfoRequest
    {
        [DataMember]
        public string PrinterName { get; set; }
    }

    /// <summary>
    /// PrinterInfo and ExceptionMessage are separate members, so a caller has to check both.
    /// </summary>
    [DataContract]
    public class GetPrinterInfoResponse
    {
        [DataMember]
        public PrinterInfo PrinterInfo { get; set; }

        [DataMember]
        public string ExceptionMessage { get; set; }
    }

    /// <summary>
    /// The settings of a printer on the service machine
    /// </summary>
    [DataContract]
    public class PrinterInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Port { get; set; }

        [DataMember]
        public string Model { get; set; }

        [DataMember]
        public string Location { get; set; }

        [DataMember]
        public string Comment { get; set; }
    }

    [DataContract]
    public class LoadServiceSettingsDocumentRequest
    {
        /// <summary>
        /// A PrintSchedulerServiceSettings XML document
        /// </summary>
        [DataMember]
        public string XmlDocument { get; set; }
    }

    /// <summary>
    /// Reports only whether the document was applied; no error text comes back with a false value.
    /// </summary>
    [DataContract]
    public class LoadServiceSettingsDocumentResponse
    {
        [DataMember]
        public bool Success { get; set; }
    }

    /// <summary>
    /// Empty on both sides: ProcessCommandLine exchanges no data members.
    /// </summary>
    [DataContract]
    public class CommandLineTaskRequest
    {
    }

    [DataContract]
    public class CommandLineTaskResponse
    {
    }

    /// <summary>
    /// The state of the service and its print engines
    /// </summary>
    [DataContract]
    public class PrintServiceInfo
    {
        /// <summary>
        /// The number of print engines the service reports; an int, so zero can mean engines that
        /// are stopped.
        /// </summary>
        [DataMember]
        public int PrintEngineCount { get; set; }
    }
}
