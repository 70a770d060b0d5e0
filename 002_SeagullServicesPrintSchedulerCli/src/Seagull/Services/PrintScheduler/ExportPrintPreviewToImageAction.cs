using System;
using System.ComponentModel;
using Seagull.Services.PrintScheduler.Contracts;
using System.Threading;
using System.ServiceModel;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Represents a task to print and export a PrintPreview to an Image or set of Images.
    /// </summary>
    public class ExportPrintPreviewToImageAction : PrintSchedulerAction<ExportPrintPreviewToImageResult>
    {
        private string _documentFileName;
        private string _outputDirectory;
        private Document _document;
        /// <summary>
        /// Empty means all pages. The setter maps null to empty, so this is never null.
        /// </summary>
        private string _pageRange = string.Empty;
        /// <summary>
        /// Default 500 ms between status polls. The setter never stores less than 50 ms.
        /// </summary>
        private TimeSpan _pollingSleepTime = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportPrintPreviewToImageAction"/> class for the specified  document file name and  output directory.
        /// </summary>
        /// <param name="documentFileName">Name of document file</param>
        /// <param name="outputDirectory">The output directory where the resulting image file(s) will be exported. </param>
        /// <param name="fileNameTemplate">The template to use for the resulting image file name(s).</param>
        /// <exception cref="ArgumentException">
        /// The file name template must be defined, and can not be empty or null.
        /// The Document file name must be a valid BarTender document name.
        /// The output directory must be valid.
        /// </exception>
        public ExportPrintPreviewToImageAction(string documentFileName, string outputDirectory, string fileNameTemplate)
        {
            // Checked before anything is built, so a blank template fails with this message and no
            // Document or ExportImageTemplate is created.
            if (string.IsNullOrWhiteSpace(fileNameTemplate))
            {
                throw new ArgumentException("The file name template must be defined, and can not be empty or null.");
            }
            // Routed through the Document setter, which stores a new instance rather than the one
            // passed in.
            this.Document = new Document();
            ImageTemplate = new ExportImageTemplate(fileNameTemplate);

            // Both setters throw ArgumentException on null or whitespace. A blank document name
            // fails before the output directory is checked.
            DocumentFileName = documentFileName;
            OutputDirectory = outputDirectory;
            // New actions overwrite existing image files unless the caller changes this.
            OverwriteOption = OverwriteOptions.Overwrite;
        }

        /// <summary>
        /// Gets or sets the name of the BarTender document file name.
        /// </summary>
        /// <value>The name of the document file.</value>
        /// <exception cref="ArgumentException">Document file name must be a valid BarTender document name.</exception>
        public string DocumentFileName
        {
            get { return _documentFileName; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("The Document file name must be a valid BarTender document name.");
                }
                _documentFileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the document password.
        /// </summary>
        /// <value>The document password.</value>
        public string DocumentPassword { get; set; }

        /// <summary>
        /// Gets or sets the output directory where the resulting image file(s) will be exported.
        /// </summary>
        /// <value>The output directory.</value>
        /// <exception cref="ArgumentException">The output directory must be valid.</exception>
        public string OutputDirectory
        {
            get { return _outputDirectory; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("The output directory must be valid.");
                }
                _outputDirectory = value;
            }
        }

        /// <summary>
        /// Gets the image template.
        /// </summary>
        /// <value>The image template.</value>
        public ExportImageTemplate ImageTemplate
        { get; private set; }

        /// <summary>
        /// Gets or sets the overwrite option.
        /// </summary>
        /// <value>The overwrite option.</value>
        public OverwriteOptions OverwriteOption { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to close the BarTender Format after completion.
        /// </summary>
        /// <value><c>true</c> if [close format after completion]; otherwise, <c>false</c>.</value>
        public bool CloseFormatAfterCompletion { get; set; }

        /// <summary>
        /// Gets or sets the print preview page range(s) to print. Separate ranges with hyphens: "1-3, 8, 15". Do not use spaces, and the string can not start with a comma or hyphen. The null string "" prints all pages.
        /// </summary>
        public string PageRange
        {
            get { return _pageRange; }
            set
            {
                // Null becomes empty so the request always carries a string. Empty selects all
                // pages.
                if(value == null)
                {
                    _pageRange = string.Empty;
                    return;
                }

                _pageRange = value;
            }

        }

        /// <summary>
        /// Gets or sets the document settings to use while printing. 
        /// </summary>
        /// <value>The print setup of the document.</value>
        public Document Document
        {
            get { return _document; }
            set 
            {
                // A null assignment resets to a fresh Document instead of storing null. OnRun can
                // therefore call GetLabelFormatProperties without a null check.
                if (value == null)
                {
                    _document = new Document();
                    return;
                }
                // Stores a new Document constructed from value, not value itself. The getter
                // returns a different instance from the one assigned.
                _document = new Document(value); 
            }
        }

        /// <summary>
        /// Gets or sets the sleep time between polling calls to the Print Scheduler Service for the task status, used when determining if the task has been completed.
        /// </summary>
        /// <value>The sleep timespan between polling calls to the Print Scheduler Service.</value>
        public TimeSpan PollingSleepTime
        {
            get { return _pollingSleepTime; }
            set
            {
                // Clamped, not rejected: 10 ms, zero and negative spans are all stored as exactly
                // 50 ms.
                if(value.TotalMilliseconds < 50)
                {
                    _pollingSleepTime = TimeSpan.FromMilliseconds(50);
                    return;
                }
                _pollingSleepTime = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this task will execute as an interactive task in the Interactive Session of the specified user.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is interactive task; otherwise, <c>false</c>. This value is set to <c>false</c> by default.
        /// </value>
        public bool IsInteractiveTask { get; set; }

        /// <summary>
        /// Gets or sets the name of the Windows account associated with the Interactive Session. 
        /// </summary>
        /// <value>
        /// The name of the interactive user. This value is an empty string by default. This value should be the value of Environment.UserName in the process running as the interactive user.
        /// </value>
        public string InteractiveUserName { get; set; }


        /// <summary>
        /// Executed by the <see cref="PrintSchedulerAction{TResult}.RunAsync()"/> method to perform the action execution.
        /// </summary>
        protected override ExportPrintPreviewToImageResult OnRun(CancellationToken token)
        {
            // Every exception raised in here becomes a returned result. Cancellation gives
            // Cancelled. An unreachable endpoint gives Failure with a ServiceConnectionException.
            // Anything else gives Failure carrying the original exception.
            try
            {
                //Setup Request
                PrintSchedulerExportPrintPreviewToImageTask exportPrintPreviewToImageTask = new PrintSchedulerExportPrintPreviewToImageTask();
                exportPrintPreviewToImageTask.CloseFormatAfterCompletion = CloseFormatAfterCompletion;
                exportPrintPreviewToImageTask.Directory = OutputDirectory;
                exportPrintPreviewToImageTask.LabelFormatFileName = DocumentFileName;
                exportPrintPreviewToImageTask.DocumentPassword = DocumentPassword;
                exportPrintPreviewToImageTask.fileNameTemplate = ImageTemplate.FileNameTemplate;
                // The image settings are translated into service types here. ColorDepth and
                // ImageResolution need conversion; the rest are passed as they are.
                exportPrintPreviewToImageTask.ColorDepth = ConvertExportColorDepthToServiceColorDepth(ImageTemplate.ColorDepth);
                exportPrintPreviewToImageTask.DocumentProperties = this.Document.GetLabelFormatProperties();
                exportPrintPreviewToImageTask.ImageType = ImageTemplate.ImageType;
                exportPrintPreviewToImageTask.OverwriteOptions = OverwriteOption;
                exportPrintPreviewToImageTask.Resolution = ImageTemplate.ImageResolution.ConvertToResolutionProperties();
                exportPrintPreviewToImageTask.BackgroundColor = ImageTemplate.BackgroundColor;
                exportPrintPreviewToImageTask.PageRange = PageRange;
                exportPrintPreviewToImageTask.ID = ID;
                exportPrintPreviewToImageTask.Name = Name;
                exportPrintPreviewToImageTask.TreatErrorMessagesAsFailure = TreatErrorMessagesAsFailure;
                exportPrintPreviewToImageTask.InteractiveUserName = InteractiveUserName;
                exportPrintPreviewToImageTask.IsInteractiveTask = IsInteractiveTask;
                exportPrintPreviewToImageTask.MaximumRetriesOnEngineFailure = MaximumRetriesOnEngineFailure;
                ExportPrintPreviewToImageRequest taskRequest = new ExportPrintPreviewToImageRequest();
                taskRequest.ExportPrintPreviewToImageTask = exportPrintPreviewToImageTask;

                // The client is disposed when this block exits. That happens after the inner
                // finally has already asked the service to remove the task.
                using (PrintSchedulerServiceClient client = GetPrintSchedulerClient())
                {
                    // A token that is already cancelled stops the action here, before any request
                    // reaches the service, so there is no task to remove.
                    if (token != CancellationToken.None)
                    {
                        token.ThrowIfCancellationRequested();
                    }
                    //Send Print Request
                    var response = client.ExportPrintPreviewToImages(taskRequest);

                    //Check on response
                    if (response.ID != Guid.Empty)
                    {
                        // Placeholder only. Both wait paths overwrite it with a polled status
                        // before it is read.
                        PrintSchedulerTaskStatus status = PrintSchedulerTaskStatus.Created;
                        // The finally removes the task from the service on every exit from this
                        // block: normal return, cancellation or a failed call. If RemoveTask
                        // itself throws, that exception replaces the original one and ends in the
                        // general catch.
                        try
                        {
                            //Wait for Task to complete
                            if (token != CancellationToken.None)
                            {
                                // Stays false only when the token's handle is signalled before a
                                // terminal status is seen.
                                bool waitComplete = false;
                                var waitHandles = new[] { token.WaitHandle };
                                // WaitAny returns WaitTimeout when the token stays unsignalled for
                                // one polling interval. Each pass therefore waits first and polls
                                // second. With the 500 ms default, the first status check comes
                                // after 500 ms. A cancel wakes the wait at once instead of
                                // finishing the sleep.
                                while (WaitHandle.WaitAny(waitHandles, _pollingSleepTime) == WaitHandle.WaitTimeout)
                                {
                                    status = client.GetTaskStatus(response.ID);
                                    if (IsTerminalStatus(status))
                                    {
                                        waitComplete = true;
                                        break;
                                    }
                                }
                                // Reaching here without a terminal status means the token was
                                // signalled. The throw leads through the finally, which removes
                                // the task, into the OperationCanceledException catch.
                                if (!waitComplete)
                                {
                                    token.ThrowIfCancellationRequested();
                                }
                            }
                            else
                            {
                                // Without a token, status is polled immediately and then once per
                                // interval. The wait has no time limit and ends only at a terminal
                                // status or an exception from the client.
                                status = client.GetTaskStatus(response.ID);
                                while (!IsTerminalStatus(status))
                                {
                                    Thread.Sleep(_pollingSleepTime);
                                    status = client.GetTaskStatus(response.ID);
                                }
                            }

                            

                            //Retrieve Print Response
                            response = client.GetExportedPrintPreviewImages(response.ID);
                            // Built from the final task record fetched after the wait, not from
                            // the polled status.
                            ExportPrintPreviewToImageResult result = new ExportPrintPreviewToImageResult();
                            //if task exists
                            result.NumberOfPreviews = response.ExportPrintPreviewToImageTask.NumberOfPreviews;
                            // The result status comes from the service's PrintStatus. It is not
                            // forced to Success or Failure here.
                            result.Status = GetActionStatusFromPrintServiceTaskStatus(response.ExportPrintPreviewToImageTask.PrintStatus);
                            foreach (PrintSchedulerTaskMessage item in response.ExportPrintPreviewToImageTask.Response)
                            {
                                result.Messages.Add(ConvertPrintServiceMessageToActionMessage(item));
                            }
                            // The service's exception text is attached alongside the status. It
                            // does not change result.Status.
                            if (!string.IsNullOrEmpty(response.ExceptionMessage))
                            {
                                ActionException exception = new ActionException(response.ExceptionMessage);
                                // Replaces the Unknown code set by the ActionException constructor
                                // with the code the service reported.
                                exception.ErrorCode = response.PrintEngineExceptionErrorCode;
                                result.Exception = exception;
                            }
                            return result;
                        }
                        finally
                        {
                            //Remove Task
                            client.RemoveTask(response.ID);
                        }
                    }
                    else
                    {
                        // An empty ID means the service did not accept the task, so there is
                        // nothing to poll or remove. The service's ExceptionMessage becomes the
                        // message text and Exception stays unset.
                        return new ExportPrintPreviewToImageResult() { Status = ActionStatus.Failure, Messages = { new ActionMessage() { Severity = ActionMessage.MessageSeverity.Error, Category = "Print Scheduler", Text = response.ExceptionMessage } } };
                    }
                }

            }
            catch (OperationCanceledException) //thrown when the token is cancelled.
            {  return new ExportPrintPreviewToImageResult() { Status = ActionStatus.Cancelled }; }
            catch (EndpointNotFoundException endpointEx)
            {
                // Wrapped so callers can tell an unreachable service from other failures:
                // ErrorCode is ServiceNotReachable and the endpoint exception is kept as the inner
                // exception.
                var exception = new ServiceConnectionException("Print Scheduler could not be reached.", endpointEx);
                var result = new ExportPrintPreviewToImageResult() { Exception = exception, Status = ActionStatus.Failure };
                result.Messages.Add(new ActionMessage() { Severity = ActionMessage.MessageSeverity.Error, ID = 0, Text = exception.Message, Category = "PrintAction" });
                return result;
            }
            catch (Exception ex)
            {
                // Covers faults from any client call, including GetTaskStatus,
                // GetExportedPrintPreviewImages and RemoveTask. The exception is returned
                // unwrapped with Failure.
                var result = new ExportPrintPreviewToImageResult() {Exception = ex, Status = ActionStatus.Failure };
                result.Messages.Add(new ActionMessage() { Severity = ActionMessage.MessageSeverity.Error, ID = 0, Text = ex.Message, Category = "PrintAction" });
                return result;
            }
        }
    }
}
