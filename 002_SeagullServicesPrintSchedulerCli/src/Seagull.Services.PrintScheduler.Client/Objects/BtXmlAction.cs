using System;
using System.ServiceModel;
using System.Threading;
using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// An action for scripting Bartender's 9.0 XML through the Print Engine Service.
    /// </summary>
    public class BtXmlAction : PrintSchedulerAction<BtXmlResult>
    {
        /// <summary>
        /// Never null, because the setter maps null to empty. OnRun's empty check therefore catches
        /// both null and empty scripts.
        /// </summary>
        private string _xmlString = string.Empty;
        private TimeSpan _pollingSleepTime = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Initializes a new instance of the <see cref="BtXmlAction"/> class.
        /// </summary>
        public BtXmlAction()
        {
        }

        /// <summary>
        /// Gets or sets the Bartender 9.0 XML string.
        /// </summary>
        public string XmlString
        {
            get { return _xmlString; }
            set
            {
                if (value == null)
                {
                    _xmlString = string.Empty;
                }
                else
                {
                    _xmlString = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the print engine will close documents after they have been loaded into the XML task. 
        /// Default = false
        /// </summary>
        public bool CloseDocumentsAfterCompletion { get; set; }

        /// <summary>
        /// Gets or sets whether the print engine will use a legacy XML processing method. When
        /// UseLegacyXMLProcessing = true, the engine will process the XML script by sending all commands to BarTender
        /// at the same time. When UseLegacyXMLProcessing = false, the engine will process the XML script by performing
        /// get/set operations on individual elements and objects. UseLegacyXMLProcessing should only be set to true
        /// if instructed to do so by a support engineer. Default = false
        /// </summary>
        public bool UseLegacyXMLProcessing { get; set; }

        /// <summary>
        /// Gets or sets the time between each iteration the client checks for the status of a task.
        /// Increasing this value will cause the client to check less frequently. Decreasing
        /// this value (minimum 50 milliseconds) will cause the client to check more often.
        /// It is crucial to set this value higher when polling many tasks to prevent the client and
        /// server from doing too much work checking status. Default = 500 milliseconds
        /// </summary>
        public TimeSpan PollingSleepTime
        {
            get { return _pollingSleepTime; }
            set
            {
                // Values below 50 ms are raised to 50 ms. For example, 10 ms is stored as 50 ms,
                // while 2 s is stored unchanged.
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
        /// Gets or sets whether the task will attempt to interact with the printing process.
        /// </summary>
        public bool IsInteractiveTask { get; set; }

        /// <summary>
        /// Gets or sets the value of the user name which is used to launch the interactive print engine.
        /// The user account to be used should be in the format DomainName\UserName. The credentials of the
        /// user should be valid and be configured on the computer where Print Scheduler is running.
        /// </summary>
        public string InteractiveUserName { get; set; }

        /// <summary>
        /// If true, the BypassCheckingAutomationFeatureWhenExportLabelToImage setting causes the 
        /// BarTender Print Server Automation feature check to be skipped when exporting labels to images. 
        /// </summary>
        /// <remarks>
        /// Note: If this property is set to true, it will override your license’s BTP feature setting 
        /// and might cause print delays. It is strongly recommended to set this property to true only when 
        /// absolutely necessary, such as when using special hardware, for example, the Honeywell Compact4 thermal print engine,
        /// and when previous attempts to export labels to image format did not succeed. Set to false by default.
        /// </remarks>
        public bool BypassCheckingAutomationFeatureWhenExportLabelToImage { get; set; }

        /// <summary>
        /// The core action being run by the client.
        /// </summary>
        /// <param name="token">The cancellation token which can be used to cancel this action.</param>
        /// <returns>A BtXmlResult indicating success or failure.</returns>
        protected override BtXmlResult OnRun(CancellationToken token)
        {
            // This check runs outside the try below, so an empty script throws ArgumentException
            // to the caller instead of returning a Failure result.
            if (string.IsNullOrEmpty(_xmlString))
            {
                throw new ArgumentException("No XML string has been defined. Please define a XML string before attempting to run this task.");
            }

            try
            {
                // Copies every action setting into the service contract task. A new setting on
                // this class is not sent unless it is added here.
                PrintSchedulerBTXMLTask btXmlTask = new PrintSchedulerBTXMLTask();

                btXmlTask.CloseDocumentsAfterCompletion = CloseDocumentsAfterCompletion;
                btXmlTask.XMLScript = XmlString;
                btXmlTask.ID = ID;
                btXmlTask.Name = Name;
                btXmlTask.TreatErrorMessagesAsFailure = TreatErrorMessagesAsFailure;
                btXmlTask.InteractiveUserName = InteractiveUserName;
                btXmlTask.IsInteractiveTask = IsInteractiveTask;
                btXmlTask.MaximumRetriesOnEngineFailure = MaximumRetriesOnEngineFailure;
                btXmlTask.UseLegacyXMLProcessing = UseLegacyXMLProcessing;
                btXmlTask.BypassCheckingAutomationFeatureWhenExportLabelToImage = BypassCheckingAutomationFeatureWhenExportLabelToImage;

                BtBatchTaskRequest submitBTRequest = new BtBatchTaskRequest();
                submitBTRequest.BtBatchTask = btXmlTask;

                // The client is disposed when this block ends, after the finally below has removed
                // the task from the server.
                using (PrintSchedulerServiceClient printSchedulerClient = GetPrintSchedulerClient())
                {
                    //if cancellation was requested, cancel the task before sending the command to the server
                    if (token != CancellationToken.None)
                    {
                        token.ThrowIfCancellationRequested();
                    }

                    BtBatchTaskResponse submitBTResponse = printSchedulerClient.SubmitBtBatch(submitBTRequest);

                    // no exceptions are raised if a failure occurs, the 
                    // Guid that is returned is empty if the submit request failed
                    if (submitBTResponse.ID != Guid.Empty)
                    {
                        PrintSchedulerTaskStatus status = PrintSchedulerTaskStatus.Created;

                        // Once the task has an ID, the finally removes it from the server whether
                        // results are read, polling is cancelled, or a call throws.
                        try
                        {
                            if (token != CancellationToken.None)
                            {
                                bool waitComplete = false;
                                // The token's handle is the only handle, so WaitAny returns 0 on
                                // cancellation and WaitTimeout after each idle interval.
                                WaitHandle[] handles = new WaitHandle[] { token.WaitHandle };

                                // The first status check happens only after one full
                                // PollingSleepTime. With the 500 ms default, that is about 500 ms
                                // after submit.
                                while (WaitHandle.WaitAny(handles, _pollingSleepTime) == WaitHandle.WaitTimeout)
                                {
                                    status = printSchedulerClient.GetTaskStatus(submitBTResponse.ID);
                                    if (IsTerminalStatus(status))
                                    {
                                        waitComplete = true;
                                        break;
                                    }
                                }

                                // throw it to allow the print task to be cancelled.
                                if (!waitComplete)
                                {
                                    // The loop exits without waitComplete only when the token was
                                    // signalled. This throw becomes a Cancelled result after the
                                    // finally removes the task.
                                    token.ThrowIfCancellationRequested();
                                }
                            }
                            else
                            {
                                // Without a token, this blocks until the server reports a terminal
                                // status. The client sets no time limit.
                                status = printSchedulerClient.GetTaskStatus(submitBTResponse.ID);
                                while (!IsTerminalStatus(status))
                                {
                                    status = printSchedulerClient.GetTaskStatus(submitBTResponse.ID);
                                    Thread.Sleep(_pollingSleepTime);
                                }
                            }

                            // The full task is fetched only after a terminal status, because its
                            // XmlResponse and Response messages are read from this call.
                            BtBatchTaskResponse response = printSchedulerClient.GetBtBatchTask(submitBTResponse.ID);

                            BtXmlResult result = new BtXmlResult();

                            result.XmlResponse = response.BtBatchTask.XmlResponse;
                            // The result status comes from the fetched task's PrintStatus, not
                            // from the last polled status.
                            result.Status = GetActionStatusFromPrintServiceTaskStatus(response.BtBatchTask.PrintStatus);

                            foreach (PrintSchedulerTaskMessage message in response.BtBatchTask.Response)
                            {
                                result.Messages.Add(ConvertPrintServiceMessageToActionMessage(message));
                            }

                            // An engine exception is attached with its error code, but it does not
                            // change the Status mapped above.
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
                            printSchedulerClient.RemoveTask(submitBTResponse.ID);
                        }
                    }
                    else
                    {
                        // The submit was rejected, so no task ID exists and nothing needs
                        // removing. The server's exception message becomes the only error message.
                        return new BtXmlResult
                        {
                            Status = ActionStatus.Failure,
                            Messages = 
                        { 
                            new ActionMessage
                            { 
                                Severity = ActionMessage.MessageSeverity.Error, 
                                Category = "Print Scheduler",
                                Text = submitBTResponse.ExceptionMessage 
                            }
                        }
                        };
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported as a result with no messages. It is not rethrown.
                return new BtXmlResult { Status = ActionStatus.Cancelled };
            }
            catch (EndpointNotFoundException endpointNotFoundException)
            {
                // This clause must stay before the general catch. It wraps the endpoint failure as
                // a ServiceConnectionException.
                ServiceConnectionException connectionException = new ServiceConnectionException(
                    "Print Scheduler could not be reached.", endpointNotFoundException);

                BtXmlResult result = new BtXmlResult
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
                // Any other exception, including one from creating the client or from RemoveTask
                // in the finally, becomes a Failure result carrying its message.
                BtXmlResult result = new BtXmlResult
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
