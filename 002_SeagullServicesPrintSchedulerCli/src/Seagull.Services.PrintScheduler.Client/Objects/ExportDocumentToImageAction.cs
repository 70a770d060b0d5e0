using System;
using System.Drawing;
using System.ServiceModel;
using System.Threading;
using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Represents an action to export a bartender document to an image file.
    /// </summary>
    public class ExportDocumentToImageAction : PrintSchedulerAction<ExportDocumentToImageResult>
    {
        private string _documentFileName;
        private Document _document;
        private TimeSpan _pollingSleepTime = TimeSpan.FromMilliseconds(500);
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportDocumentToImageAction"/> class.
        /// </summary>
        /// <param name="documentFileName">
        /// The Bartender document file name which will be exported to an image. The file must exist 
        /// and must be a valid Bartender document.
        /// </param>
        /// <param name="imageFileName">
        /// The file name to which the image will be saved. This string is required to specify an 
        /// export target. The print engine service supports both local and UNC paths. Both C:\ and C:/ 
        /// path structures are supported. This field is required and cannot be null or empty.
        /// </param>
        public ExportDocumentToImageAction(string documentFileName, string imageFileName)
        {
            // The setter throws ArgumentException for a null or blank name, so the constructor
            // does too.
            DocumentFileName = documentFileName;
            Document = new Document();
            Image = new ExportImage(imageFileName);
            // The default is to overwrite an existing image. Set DoNotOverwrite explicitly to keep
            // existing files.
            OverwriteOption = OverwriteOptions.Overwrite;
        }

        /// <summary>
        /// The Bartender document file name being exported to an image. This must be an existing
        /// Bartender document file. This property is required and cannot be null or empty.
        /// </summary>
        public string DocumentFileName
        {
            get { return _documentFileName; }
            
            set 
            {
                // Whitespace-only names are rejected as well as null and empty ones.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("The Document file name must be a valid BarTender document name.");
                }

                _documentFileName = value;
            }
        }

        /// <summary>
        /// The Bartender document password used to open the file if the file is password protected.
        /// This property is required if the document is password protected.
        /// </summary>
        public string DocumentPassword { get; set; }

        /// <summary>
        /// An ExportImage object that holds the image settings.
        /// </summary>
        public ExportImage Image { get; private set; }

        /// <summary>
        /// Whether or not the output image file should be overwritten if it already exists.
        /// </summary>
        public OverwriteOptions OverwriteOption { get; set; }

        /// <summary>
        /// Whether or not the print engine will close documents after they have been loaded into the task. 
        /// Passing false indicates that the document will remain loaded after completion of the task.
        /// </summary>
        public bool CloseDocumentAfterCompletion { get; set; }

        /// <summary>
        /// The document settings used for exporting to the label format.
        /// </summary>
        public Document Document 
        {
            get
            {
                return _document;
            }
            set
            {
                // Null yields an empty Document. Otherwise a copy is stored, so later edits to the
                // caller's Document do not affect this action, but edits made through this getter
                // do.
                if(value == null)
                {
                    _document = new Document();
                }
                else
                {
                    _document = new Document(value);
                }
            }
        }

        /// <summary>
        /// The amount of time to wait before polling the client for the task status. 
        /// The amount of time entered here represents the amount of time to wait between polls.
        /// Increasing this value will cause the client to check less frequently. Decreasing
        /// this value (minimum 50 milliseconds) will cause the client to check more often.
        /// It is crucial to set this value higher when polling many tasks to prevent the client and
        /// server from doing too much work checking status.
        /// </summary>
        public TimeSpan PollingSleepTime
        {
            get { return _pollingSleepTime; }
            set
            {
                // Values below 50 ms are raised to 50 ms. For example, 0 ms is stored as 50 ms.
                if (value.TotalMilliseconds < 50)
                {
                    _pollingSleepTime = TimeSpan.FromMilliseconds(50);
                }
                else
                {
                    _pollingSleepTime = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the task will be interactive or not.
        /// </summary>
        public bool IsInteractiveTask { get; set; }

        /// <summary>
        /// The user name which is used to launch the interactive print engine. The user 
        /// account to be used should be in the format DomainName\UserName. The credentials 
        /// of the user should be valid and be configured on the computer where Print 
        /// Scheduler is running.
        /// </summary>
        public string InteractiveUserName { get; set; }

        /// <summary>
        /// The core action being run by the client.
        /// </summary>
        /// <param name="token">The cancellation token which can be used to cancel this action.</param>
        /// <returns>An ExportDocumentToImageResult indicating success or failure.</returns>
        protected override ExportDocumentToImageResult OnRun(CancellationToken token)
        {
            // All building and validation happens inside the try. Unlike BtXmlAction, a bad
            // setting here comes back as a Failure result rather than a thrown exception.
            try
            {
                PrintSchedulerExportFormatToImageTask task = new PrintSchedulerExportFormatToImageTask()
                {
                    CloseFormatAfterCompletion = CloseDocumentAfterCompletion,
                    ColorDepth = ConvertExportColorDepthToServiceColorDepth(Image.ColorDepth),
                    DocumentProperties = Document.GetLabelFormatProperties(),
                    FileName = Image.FileName,
                    ImageType = Image.ImageType,
                    LabelFormatFileName = DocumentFileName,
                    DocumentPassword = DocumentPassword, 
                    OverwriteOptions = OverwriteOption,
                    Resolution = Image.ImageResolution.ConvertToResolutionProperties(),
                    ID = ID,
                    Name = Name,
                    TreatErrorMessagesAsFailure = TreatErrorMessagesAsFailure,
                    InteractiveUserName = InteractiveUserName,
                    IsInteractiveTask = IsInteractiveTask,
                    MaximumRetriesOnEngineFailure = MaximumRetriesOnEngineFailure
                };

                ExportFormatToImageRequest submitRequest = new ExportFormatToImageRequest()
                {
                    ExportFormatToImageTask = task
                };

                using (PrintSchedulerServiceClient printSchedulerClient = GetPrintSchedulerClient())
                {
                    //if cancellation was requested, cancel the task before sending the command to the server
                    if (token != CancellationToken.None)
                    {
                        token.ThrowIfCancellationRequested();
                    }

                    // A rejected submit returns an empty ID rather than throwing, which is handled
                    // in the else branch.
                    ExportFormatToImageResponse submitResponse = printSchedulerClient.ExportFormatToImage(submitRequest);

                    // no exceptions are raised if a failure occurs, the 
                    // Guid that is returned is empty if the submit request failed
                    if (submitResponse.ID != Guid.Empty)
                    {
                        PrintSchedulerTaskStatus status = PrintSchedulerTaskStatus.Created;

                        // From here on, the finally removes the server task on every path,
                        // including cancellation and exceptions thrown while polling.
                        try
                        {
                            if (token != CancellationToken.None)
                            {
                                bool waitComplete = false;
                                WaitHandle[] handles = new WaitHandle[] { token.WaitHandle };

                                // The token's handle is the only handle. WaitAny returns
                                // WaitTimeout after each idle PollingSleepTime, and returns 0 as
                                // soon as cancellation is signalled.
                                while (WaitHandle.WaitAny(handles, _pollingSleepTime) == WaitHandle.WaitTimeout)
                                {
                                    status = printSchedulerClient.GetTaskStatus(submitResponse.ID);
                                    if (IsTerminalStatus(status))
                                    {
                                        waitComplete = true;
                                        break;
                                    }
                                }

                                // throw it to allow the print task to be cancelled.
                                if (!waitComplete)
                                {
                                    // Reached only when the token fired. The
                                    // OperationCanceledException becomes a Cancelled result after
                                    // the task is removed.
                                    token.ThrowIfCancellationRequested();
                                }
                            }
                            else
                            {
                                // The first check is immediate, and each later check follows a
                                // sleep. The client sets no time limit on this wait.
                                status = printSchedulerClient.GetTaskStatus(submitResponse.ID);
                                while (!IsTerminalStatus(status))
                                {
                                    Thread.Sleep(_pollingSleepTime);
                                    status = printSchedulerClient.GetTaskStatus(submitResponse.ID);
                                }
                            }

                            // The exported task is fetched only after a terminal status. Its
                            // PrintStatus and Response messages feed the result.
                            ExportFormatToImageResponse response = printSchedulerClient.GetExportedFormatImage(submitResponse.ID);

                            ExportDocumentToImageResult result = new ExportDocumentToImageResult();

                            result.Status = GetActionStatusFromPrintServiceTaskStatus(response.ExportFormatToImageTask.PrintStatus);

                            foreach (PrintSchedulerTaskMessage message in response.ExportFormatToImageTask.Response)
                            {
                                result.Messages.Add(ConvertPrintServiceMessageToActionMessage(message));
                            }

                            // An engine exception is attached with its error code and leaves the
                            // mapped Status unchanged.
                            if (!string.IsNullOrEmpty(response.ExceptionMessage))
                            {
                                ActionException actionException = new ActionException(response.ExceptionMessage);
                                actionException.ErrorCode = response.PrintEngineExceptionErrorCode;

                                result.Exception = actionException;
                            }

                            return result;
                        }
                        finally
                        {
                            printSchedulerClient.RemoveTask(submitResponse.ID);
                        }
                    }
                    else
                    {
                        // No task ID was issued, so there is nothing to remove. The server's
                        // exception message is returned as a Failure.
                        return new ExportDocumentToImageResult
                        {
                            Status = ActionStatus.Failure,
                            Messages = 
                        { 
                            new ActionMessage
                            { 
                                Severity = ActionMessage.MessageSeverity.Error, 
                                Category = "Print Scheduler",
                                Text = submitResponse.ExceptionMessage 
                            }
                        }
                        };
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancelled results carry no messages and no exception.
                return new ExportDocumentToImageResult { Status = ActionStatus.Cancelled };
            }
            catch (EndpointNotFoundException endpointNotFoundException)
            {
                // This clause must precede the general catch. The endpoint failure is wrapped as a
                // ServiceConnectionException.
                ServiceConnectionException connectionException = new ServiceConnectionException(
                    "Print Scheduler could not be reached.", endpointNotFoundException);

                ExportDocumentToImageResult result = new ExportDocumentToImageResult
                {
                    Exception = connectionException,
                    Status = ActionStatus.Failure
                };

                result.Messages.Add(new ActionMessage
                {
                    Severity = ActionMessage.MessageSeverity.Error,
                    ID = 0,
                    Text = connectionException.Message,
                    Category = "PrintAction"
                });

                return result;
            }
            catch (Exception exception)
            {
                // Any other exception, including one from RemoveTask in the finally, becomes a
                // Failure result carrying its message.
                ExportDocumentToImageResult result = new ExportDocumentToImageResult
                {
                    Exception = exception,
                    Status = ActionStatus.Failure
                };
                result.Messages.Add(new ActionMessage
                {
                    Severity = ActionMessage.MessageSeverity.Error,
                    ID = 0,
                    Text = exception.Message,
                    Category = "PrintAction"
                });
                return result;
            }
        }
    }
}
