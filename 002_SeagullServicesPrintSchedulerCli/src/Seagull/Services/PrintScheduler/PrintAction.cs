using System;
using System.ComponentModel;
using System.Linq;
using Seagull.Services.PrintScheduler.Contracts;
using System.ServiceModel;
using System.Threading;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Represents a Print Scheduler object that can send a print request to the Print Scheduler Service.
    /// </summary>
    /// <remarks>This object is an abstraction of functionality expressed in <see cref="Contracts.PrintSchedulerServiceClient.Print(Contracts.PrintTaskRequest)"/>.</remarks>
    public class PrintAction : PrintSchedulerAction<PrintActionResult>
    {
        /// <summary>
        /// Enumerates the save when print options.
        /// </summary>
        public enum SaveWhenPrintOption
        {
            /// <summary>
            /// Save the document after printing
            /// </summary>
            Always = 0,
            /// <summary>
            /// Save the document after printing if there are serial numbers in the document
            /// </summary>
            IfSerialized,
            /// <summary>
            /// Save the document after printing if there were changes made to the document, such as Serial Numbers.
            /// </summary>
            IfModified
        }

        /// <summary>
        /// Enumerates the save when print option.
        /// </summary>
        public enum SaveChangesPrintOption
        {
            /// <summary>
            /// Save all changes made by Print Scheduler
            /// </summary>
            All = 0,
            /// <summary>
            /// Save only the data source values
            /// </summary>
            DataSourceValues
        }
        
        /// <summary>
        /// Holds the last GetPrintTask response. It is set only after a task reached a terminal
        /// status, and kept after OnRun returns.
        /// </summary>
        PrintTaskResponse _response;

        /// <summary>
        /// Default 500 ms between status polls. The setter never stores less than 50 ms.
        /// </summary>
        private TimeSpan _pollingSleepTime = TimeSpan.FromMilliseconds(500);
        private string _documentName = string.Empty;
        private Document _document;
        private string _jobName = string.Empty;

        /// <summary>
        /// Zero until a run has fetched its task from the service. After that it holds the Timeout
        /// the service reported.
        /// </summary>
        private int _timeOut;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintAction" /> class.
        /// </summary>
        /// <param name="documentName">Name of the document. Uses the ^ as an indicator for the format name to send to print.</param>
        /// <exception cref="System.ArgumentException">Document name must be a valid BarTender document name.</exception>
        public PrintAction(string documentName)
            :base()
        {
            // A blank name throws here, before Document is created.
            DocumentName = documentName;
            this.Document = new Document();
        }

        /// <summary>
        /// Gets or sets the name of the document.
        /// </summary>
        /// <value></value>
        /// <exception cref="System.ArgumentException">Document name must be a valid BarTender document name.</exception>
        public string DocumentName
        {
            get
            { return _documentName; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("Document name must be a valid BarTender document name.");
                }
                _documentName = value;
            }
        }

        /// <summary>
        /// Gets or sets the document password.
        /// </summary>
        /// <value>The document password.</value>
        public string DocumentPassword { get; set; }

        /// <summary>
        /// Gets or sets the job name.
        /// </summary>
        /// <value>The name of the job.</value>
        public string JobName 
        {
            get { return _jobName; }
            set 
            {
                // Null becomes empty so the request always carries a string.
                if(value == null)
                {
                    _jobName = string.Empty;
                    return;
                }
                _jobName = value; 
            }
        }

        /// <summary>
        /// Gets or sets the document settings that to use prior to printing.
        /// </summary>
        /// <value>The document.</value>
        public Document Document
        {
            get { return _document; }
            set 
            {
                // A null assignment resets to a fresh Document, so OnRun can always call
                // GetLabelFormatProperties.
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
        /// Gets or sets whether to save the document after printing.
        /// </summary>
        /// <value>**save when print**</value>
        public bool SaveAfterPrint { get; set; }

        /// <summary>
        /// Gets or sets the save when print option to use after printing.
        /// </summary>
        /// <value>The save when print options.</value>
        public SaveWhenPrintOption SaveAfterPrintOptions { get; set; }

        /// <summary>
        /// Gets or sets the save print changes option to use after printing.
        /// </summary>
        /// <value>The save changes when print options</value>
        public SaveChangesPrintOption SaveChangesPrintOptions { get; set; }

        /// <summary>
        /// Gets or sets if the document should be closed prior to sending back the response.
        /// </summary>
        /// <value>**close after print**</value>
        public bool CloseDocumentAfterPrint { get; set; }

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
                if (value.TotalMilliseconds < 50)
                {
                    _pollingSleepTime = TimeSpan.FromMilliseconds(50);
                    return;
                }
                _pollingSleepTime = value;
            }
        }

        /// <summary>
        /// Gets the print timeout that is based on the BarTender application level setting. This value is available after the object returns from a .
        /// </summary>
        /// <value>The timeout settings in units of milliseconds.</value>
        public int Timeout
        {
            // Read-only to callers. Only OnRun writes it, from the fetched task.
            get { return _timeOut; } 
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
        /// Executed by the <see cref="PrintSchedulerAction{TResult}.RunAsync()" /> method to perform the action execution.
        /// </summary>
        protected override PrintActionResult OnRun(CancellationToken token)
        {
            // Every exception raised in here becomes a returned result. Cancellation gives
            // Cancelled. An unreachable endpoint gives Failure with a ServiceConnectionException.
            // Anything else gives Failure with the original exception.
            try
            {
                //Setup Request
                PrintSchedulerPrintTask printTask = new PrintSchedulerPrintTask();
                printTask.Name = Name;
                printTask.Document = DocumentName;
                printTask.DocumentPassword = DocumentPassword;
                printTask.CloseDocumentAfterPrint = CloseDocumentAfterPrint;
                printTask.DocumentProperties = this.Document.GetLabelFormatProperties();
                printTask.SaveAfterPrint = SaveAfterPrint;
                printTask.SaveAfterPrintOptions = SaveAfterPrintOptions;
                printTask.SaveChangesPrintOptions = SaveChangesPrintOptions;
                printTask.ID = ID;
                printTask.TreatErrorMessagesAsFailure = TreatErrorMessagesAsFailure;
                // Sends the current Timeout. On a first run this is 0. On a later run of the same
                // object it is the value the service returned last time.
                printTask.Timeout = Timeout;
                printTask.JobName = JobName;
                printTask.IsInteractiveTask = IsInteractiveTask;
                printTask.InteractiveUserName = InteractiveUserName;
                printTask.MaximumRetriesOnEngineFailure = MaximumRetriesOnEngineFailure;
                PrintTaskRequest taskRequest = new PrintTaskRequest();
                taskRequest.Task = printTask;
                    
                using (PrintSchedulerServiceClient client = GetPrintSchedulerClient())
                {
                    // A token that is already cancelled stops the action here, before any request
                    // reaches the service.
                    if (token != CancellationToken.None)
                    {
                        token.ThrowIfCancellationRequested();
                    }
                    //Send Print Request
                    var response = client.Print(taskRequest);

                    //Check on response
                    if (response.ID != Guid.Empty)
                    {
                        // Placeholder only. Both wait paths overwrite it with a polled status
                        // before it is read.
                        PrintSchedulerTaskStatus status = PrintSchedulerTaskStatus.Created;
                        // The finally removes the task from the service on every exit from this
                        // block. An exception from RemoveTask replaces the original one and ends
                        // in the general catch.
                        try
                        {
                            //Wait for Task to complete
                            if (token != CancellationToken.None)
                            {
                                bool waitComplete = false;
                                var waitHandles = new[] { token.WaitHandle };
                                // Waits one polling interval, then polls. A cancel wakes the wait
                                // immediately. The loop ends only on a terminal status or a
                                // signalled token.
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
                                // signalled. The throw leads through the finally into the
                                // Cancelled result.
                                if (!waitComplete)
                                {
                                    token.ThrowIfCancellationRequested();
                                }
                            }
                            else
                            {
                                // Without a token the first poll is immediate. The wait has no
                                // time limit and ends only at a terminal status or an exception.
                                status = client.GetTaskStatus(response.ID);
                                while (!IsTerminalStatus(status))
                                {
                                    Thread.Sleep(_pollingSleepTime);
                                    status = client.GetTaskStatus(response.ID);
                                }
                            }


                            //Retrieve Print Response
                            _response = client.GetPrintTask(response.ID);
                            // Captured before the result is built, so Timeout reflects this run
                            // even when the task itself failed.
                            _timeOut = _response.PrintTask.Timeout;
                            PrintActionResult result = new PrintActionResult();
                            //if task exists
                            result.Status = GetActionStatusFromPrintServiceTaskStatus(_response.PrintTask.PrintStatus);
                            foreach (PrintSchedulerTaskMessage item in _response.PrintTask.Response)
                            {
                                result.Messages.Add(ConvertPrintServiceMessageToActionMessage(item));
                            }
                            // Exception text is attached alongside the status. It does not change
                            // result.Status.
                            if (!string.IsNullOrEmpty(_response.ExceptionMessage))
                            {
                                ActionException exception = new ActionException(_response.ExceptionMessage);
                                exception.ErrorCode = _response.PrintEngineExceptionErrorCode;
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
                        // nothing to poll or remove. Exception stays unset.
                        return new PrintActionResult() { Status = ActionStatus.Failure, Messages = { new ActionMessage() { Severity = ActionMessage.MessageSeverity.Error, Category = "Print Scheduler", Text = response.ExceptionMessage } } };
                    }
                }

            }
            catch (OperationCanceledException) //thrown when the token is cancelled.
            { return new PrintActionResult() { Status = ActionStatus.Cancelled }; }
            catch (EndpointNotFoundException endpointEx)
            {
                // Wrapped so callers can tell an unreachable service from other failures:
                // ErrorCode is ServiceNotReachable.
                var exception = new ServiceConnectionException("Print Scheduler could not be reached.", endpointEx);
                var result = new PrintActionResult() { Exception = exception, Status = ActionStatus.Failure };
                result.Messages.Add(new ActionMessage() { Severity = ActionMessage.MessageSeverity.Error, ID = 0, Text = exception.Message, Category = "PrintAction" });
                return result;
            }
            catch (Exception ex)
            {
                // Covers faults from any client call, including RemoveTask in the finally. The
                // exception is returned unwrapped with Failure.
                var result = new PrintActionResult() { Exception = ex, Status = ActionStatus.Failure };
                result.Messages.Add(new ActionMessage() { Severity = ActionMessage.MessageSeverity.Error, ID = 0, Text = ex.Message, Category = "PrintAction" });
                return result;
            }
        }
    }
}
