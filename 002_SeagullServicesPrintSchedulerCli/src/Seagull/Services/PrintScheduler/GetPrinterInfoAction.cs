using System.Threading;
using System.ServiceModel;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Represents a Print Scheduler object that can send a task request to the Print Scheduler Service.
    /// </summary>
    /// <remarks>This object is an abstraction of functionality expressed in <see cref="Contracts.PrintSchedulerServiceClient.GetPrinterInfo(Contracts.GetPrinterInfoRequest)"/>.</remarks>
    public class GetPrinterInfoAction : PrintSchedulerAction<GetPrinterInfoResult>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetPrinterInfoAction"/> class.
        /// </summary>
        public GetPrinterInfoAction()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="GetPrinterInfoAction"/> class.
        /// </summary>
        /// <param name="printerName">Name of the printer.</param>
        public GetPrinterInfoAction(string printerName) 
            : this()
        {
            // No validation here, unlike PrintAction. Null or blank names are passed to the
            // service as given.
            PrinterName = printerName;
        }
        /// <summary>
        /// Gets or sets the name of the printer to load the information from.
        /// </summary>
        /// <value>The name of the printer.</value>
        public string PrinterName { get; set; }

        /// <summary>
        /// Executed by the <see cref="PrintSchedulerAction{TResult}.RunAsync()" /> method to perform the action execution.
        /// </summary>
        /// <param name="token">A <see cref="CancellationToken"/> token that can cancel the task.</param>
        /// <returns>The result of the <see cref="GetPrinterInfoAction"/> task, that is including <see cref="GetPrinterInfoResult.Name"/>, <see cref="GetPrinterInfoResult.Port"/>,
        /// <see cref="GetPrinterInfoResult.Model"/>, <see cref="GetPrinterInfoResult.Location"/>, and <see cref="GetPrinterInfoResult.Comment"/>.</returns>
        protected override GetPrinterInfoResult OnRun(CancellationToken token)
        {
            // A single request and response. No task ID is created, so there is nothing to poll or
            // remove.
            try
            {
                //Setup Request
                Contracts.GetPrinterInfoRequest request = new Contracts.GetPrinterInfoRequest();
                
                using (PrintSchedulerServiceClient client = GetPrintSchedulerClient())
                {
                    // A token that is already cancelled returns Cancelled before the service is
                    // called.
                    if (token != CancellationToken.None)
                    {
                        token.ThrowIfCancellationRequested();
                    }
                    //Fetch Print Response
                    request.PrinterName = PrinterName;
                    Contracts.GetPrinterInfoResponse response = client.GetPrinterInfo(request);
                    var result = new GetPrinterInfoResult();
                    //if task exists
                    if (!string.IsNullOrEmpty(response.ExceptionMessage))
                    {
                        result.Exception = new System.Exception(response.ExceptionMessage);
                        return result;
                    }
                    //assemble return values
                    result.Model = response.PrinterInfo.Model;
                    result.Name = response.PrinterInfo.Name;
                    result.Port = response.PrinterInfo.Port;
                    result.Location = response.PrinterInfo.Location;
                    result.Comment = response.PrinterInfo.Comment;
                    result.Status = ActionStatus.Success;
                    return result;
                }
            }
            catch (System.OperationCanceledException) //thrown when the token is cancelled.
            { return new GetPrinterInfoResult() { Status = ActionStatus.Cancelled }; }
            catch (EndpointNotFoundException endpointEx)
            {
                // Same wrapping as the other actions, so an unreachable service carries
                // ServiceNotReachable.
                var exception = new ServiceConnectionException("Print Scheduler could not be reached.", endpointEx);
                var result = new GetPrinterInfoResult() { Exception = exception, Status = ActionStatus.Failure };
                result.Messages.Add(new ActionMessage() { Severity = ActionMessage.MessageSeverity.Error, ID = 0, Text = exception.Message, Category = "PrintAction" });
                return result;
            }
            catch (System.Exception ex)
            {
                // Any other failure, including a null PrinterInfo in the response, is returned as
                // Failure with the original exception.
                var result = new GetPrinterInfoResult() { Exception = ex, Status = ActionStatus.Failure };
                result.Messages.Add(new ActionMessage() { Severity = ActionMessage.MessageSeverity.Error, ID = 0, Text = ex.Message, Category = "PrintAction" });
                return result; 
            }
        }
    }
}
