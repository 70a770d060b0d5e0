/*
 * Asks the Print Scheduler service for its printer list and turns the reply into a
 * GetPrintersResult. The base class calls OnRun, either on a task or synchronously. OnRun builds a
 * request, opens a client from the base class's connection settings, checks for cancellation and
 * calls GetPrinters. A service error message, a cancellation, an unreachable endpoint or any other
 * exception each becomes a returned result rather than escaping to the caller.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Attempts to fetch all printers configured on the server
    /// </summary>
    public class GetPrintersAction : PrintSchedulerAction<GetPrintersResult>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GetPrintersAction()
        {
        }

        #region Action Implementation

        /// <summary>
        /// RunSynchronous passes CancellationToken.None, so the cancellation check below is skipped
        /// on that path.
        /// </summary>
        protected override GetPrintersResult OnRun(CancellationToken token)
        {
            try
            {
                //Create the service request
                GetPrintersRequest request = new GetPrintersRequest();

                using (PrintSchedulerServiceClient client = GetPrintSchedulerClient())
                {
                    //we want to be able to cancel this if necessary
                    if (token != CancellationToken.None)
                    {
                        // Cancellation is checked only once, before the request is sent; after
                        // that the token does not interrupt GetPrinters.
                        token.ThrowIfCancellationRequested();
                    }

                    //Send the request to the service
                    GetPrintersResponse response = client.GetPrinters(request);

                    //Map the response back to a publicized object
                    GetPrintersResult results = new GetPrintersResult();

                    if (!string.IsNullOrEmpty(response.ExceptionMessage))
                    {
                        // The service's error text is wrapped in an exception and returned at
                        // once, so Printers stays null.
                        results.Exception = new Exception(response.ExceptionMessage);
                        return results;
                    }

                    results.Printers = response.Printers;
                    results.Status = ActionStatus.Success;

                    return results;
                }
            }
            catch (OperationCanceledException)
            {
                // The exception thrown by ThrowIfCancellationRequested ends up here; this result
                // carries no exception or messages.
                return new GetPrintersResult { Status = ActionStatus.Cancelled };
            }
            catch (EndpointNotFoundException enfex)
            {
                // The original EndpointNotFoundException is kept as the inner exception.
                ServiceConnectionException se = new ServiceConnectionException("Print Scheduler could not be reached.", enfex);

                GetPrintersResult results = new GetPrintersResult
                {
                    Exception = se,
                    Status = ActionStatus.Failure
                };

                // Repeats the exception text as an error message, so callers that only read
                // Messages still see the failure.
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
                // The catch-all must stay after the more specific catches, or the compiler rejects
                // them.
                GetPrintersResult results = new GetPrintersResult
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
