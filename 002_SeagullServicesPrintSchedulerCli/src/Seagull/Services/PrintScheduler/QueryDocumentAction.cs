using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Represents an asynchronous operation on a PrintService's print engine
    /// DocumentName and RequestParameters are mandatory.
    /// </summary> 
    public class QueryDocumentAction : PrintSchedulerAction<QueryDocumentResult>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public QueryDocumentAction()
        {
            // RequestParameters has a private setter, so it is never null after construction.
            RequestParameters = new QueryDocumentParameters();
        }

        #region Config_settings
        
        /// <summary>
        /// Gets or sets the sleep time during which the action tries to contact the remote server for results.
        /// </summary>
        public TimeSpan PollingSleepTime
        {
            get { return _pollingSleepTime; }
            set
            {
                // Floor of 50 ms; e.g. 10 ms is stored as 50 ms, while the default is 500 ms.
                if (value.TotalMilliseconds < 50)
                {
                    _pollingSleepTime = TimeSpan.FromMilliseconds(50);
                    return;
                }

                _pollingSleepTime = value;
            }
        }
        private TimeSpan _pollingSleepTime = TimeSpan.FromMilliseconds(500);
        
        /// <summary>
        /// Gets or sets the name of the document that should be opened and previewed/printed
        /// </summary>
        public string DocumentName
        {
            get { return _documentName; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("Document name must be a valid BarTender document name.");
                }

                _documentName = value;
            }
        }
        private string _documentName = string.Empty;

        /// <summary>
        /// Gets or sets the password to the BarTender document, if a password is required to view it.
        /// </summary>
        public string DocumentPassword { get; set; }

        /// <summary>
        /// Specifies whether to close the document after retrieving its print information.
        /// </summary>
        public bool CloseDocumentAfterPrint { get; set; }

        /// <summary>
        /// Gets or sets the document override request parameters used to override print settings that 
        /// should take precedence over the invoked documents settings at print time. The overrides can 
        /// also be later used to populate the document when using an Advanced Datasourc.
        /// </summary>
        public QueryDocumentParameters RequestParameters { get; private set; }

        #endregion

        #region Action Implementation

        /// <summary>
        /// Runs the action, listens to any results, and passes them to the callback
        /// </summary>
        protected override QueryDocumentResult OnRun(CancellationToken token)
        {
            try
            {
                // With no parameters nothing is sent to the service and an empty Success result is
                // returned.
                if (RequestParameters.Count < 1)
                {
                    return new QueryDocumentResult { Status = ActionStatus.Success };
                }
                //Create the service request
                PrintSchedulerGetDocumentTask task = new PrintSchedulerGetDocumentTask
                {
                    Format = DocumentName,
                    DocumentPassword = DocumentPassword,
                    Paramaters = RequestParameters,
                    ID = ID,
                    Name = Name,
                    TreatErrorMessagesAsFailure = TreatErrorMessagesAsFailure,
                };

                GetLabelInfoRequest request = new GetLabelInfoRequest
                {
                    Task = task
                };

                // The client is disposed on every exit, including cancellation and errors.
                using (PrintSchedulerServiceClient client = GetPrintSchedulerClient())
                {
                    //we want to be able to cancel this if necessary
                    if (token != CancellationToken.None)
                    {
                        // Checked before sending, so an already-cancelled token sends no request.
                        token.ThrowIfCancellationRequested();
                    }

                    //Send the request to the service
                    GetLabelInfoResponse response = client.RequestFormatInformation(request);

                    // An empty ID means the service created no task, so there is nothing to poll
                    // or remove.
                    if (response.ID != Guid.Empty)
                    {
                        PrintSchedulerTaskStatus status = PrintSchedulerTaskStatus.Created;

                        try
                        {
                            #region Poll Server

                            if (token != CancellationToken.None)
                            {
                                bool eventHappened = false;

                                // Waiting on the token's handle both paces the polls and wakes at
                                // once on cancellation.
                                WaitHandle[] waitHandles = new WaitHandle[] { token.WaitHandle };
                                while (WaitHandle.WaitAny(waitHandles, _pollingSleepTime) == WaitHandle.WaitTimeout)
                                {
                                    status = client.GetTaskStatus(response.ID);

                                    if (status == PrintSchedulerTaskStatus.Success || status == PrintSchedulerTaskStatus.Failure
                                        || status == PrintSchedulerTaskStatus.Timeout)
                                    {
                                        eventHappened = true;
                                        break;
                                    }
                                }

                                // The loop ends without a terminal status only when the token was
                                // signalled.
                                if (!eventHappened)
                                {
                                    token.ThrowIfCancellationRequested();
                                }
                            }
                            else
                            {
                                // Without a token, polling has no upper bound and ends only on a
                                // terminal status.
                                status = client.GetTaskStatus(response.ID);

                                while (status != PrintSchedulerTaskStatus.Success && status != PrintSchedulerTaskStatus.Failure
                                    && status != PrintSchedulerTaskStatus.Timeout)
                                {
                                    //sleep
                                    Thread.Sleep(_pollingSleepTime);
                                    status = client.GetTaskStatus(response.ID);
                                }
                            }

                            #endregion

                            // Fetched only after a terminal status has been seen.
                            GetLabelInfoResponse previewResponse = client.GetFormatInformation(response.ID);

                            QueryDocumentResult results = new QueryDocumentResult();

                            // A null Task leaves the result's status at its default.
                            if (previewResponse.Task != null)
                            {
                                results.Parameters = previewResponse.Task.Paramaters;
                                results.Status = GetActionStatusFromPrintServiceTaskStatus(previewResponse.Task.PrintStatus);
                                foreach (PrintSchedulerTaskMessage m in previewResponse.Task.Response)
                                {
                                    results.Messages.Add(ConvertPrintServiceMessageToActionMessage(m));
                                }
                            }

                            // The exception is attached regardless of the status already set.
                            if (!string.IsNullOrEmpty(previewResponse.ExceptionMessage))
                            {
                                ActionException aex = new ActionException(previewResponse.ExceptionMessage);
                                aex.ErrorCode = previewResponse.PrintEngineExceptionErrorCode;
                                results.Exception = aex;
                            }

                            return results;
                        }
                        finally
                        {
                            // Removes the service task on every outcome once it was created,
                            // including cancellation and failed fetches.
                            client.RemoveTask(response.ID);
                        }
                    }

                    //if response.ID was empty, we'll receive either an error message or an exception message
                    return new QueryDocumentResult
                    {
                        Status = ActionStatus.Failure,
                        Messages = { new ActionMessage { Severity = ActionMessage.MessageSeverity.Error, Category = "Print Scheduler", Text = response.ExceptionMessage } }
                    };
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported as a result instead of being thrown.
                return new QueryDocumentResult { Status = ActionStatus.Cancelled };
            }
            catch (EndpointNotFoundException enfex)
            {
                // Wrapped as ServiceConnectionException so callers can tell an unreachable service
                // from other failures.
                ServiceConnectionException se = new ServiceConnectionException("Print Scheduler could not be reached.", enfex);

                QueryDocumentResult results = new QueryDocumentResult
                {
                    Exception = se,
                    Status = ActionStatus.Failure
                };

                results.Messages.Add(new ActionMessage
                {
                    Severity = ActionMessage.MessageSeverity.Error,
                    ID = 0,
                    Text = se.Message,
                    Category = "PrintAction"
                });

                return results;
            }
            catch (Exception ex)
            {
                QueryDocumentResult results = new QueryDocumentResult
                {
                    Exception = ex,
                    Status = ActionStatus.Failure
                };

                results.Messages.Add(new ActionMessage
                {
                    Severity = ActionMessage.MessageSeverity.Error,
                    ID = 0,
                    Text = ex.Message,
                    Category = "PrintAction"
                });

                return results;
            }
        }

        #endregion
    }
}
