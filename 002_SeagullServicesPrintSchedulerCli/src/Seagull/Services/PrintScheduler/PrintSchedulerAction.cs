using System;
using System.Threading;
using System.Threading.Tasks;
using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Print Scheduler communication action base
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class PrintSchedulerAction<T> where T : PrintSchedulerResults, new()
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PrintSchedulerAction()
        {
            // Each action gets a fresh ID, and QueryDocumentAction sends it as the service task
            // ID.
            ID = Guid.NewGuid();
            TreatErrorMessagesAsFailure = true;

            // Starts from the client's configured endpoint; _useConfigurationEndpoint stays true
            // until one of the three setters runs.
            _serverName = PrintSchedulerServiceClient.ServerName;
            _instanceName = PrintSchedulerServiceClient.ServiceInstanceName;
            _portNumber = PrintSchedulerServiceClient.Port;
        }

        #region Task Base

        #region Fields

        /// <summary>
        /// Task object
        /// </summary>
        private Task<T> _tplTask;

        /// <summary>
        /// Cancellation token source
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        #endregion

        #region Methods

        /// <summary>
        /// Action run
        /// </summary>
        protected abstract T OnRun(CancellationToken token);

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the unique id of this action
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Gets or sets the name of the action
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Set to False to have the service stack translate errors messages and non print engine exceptions to ActionMessages.  Set to true to have results be set
        /// to Status = ActionFailure
        /// </summary>
        public bool TreatErrorMessagesAsFailure { get; set; }

        #region Print Scheduler Server Connection
        private string _serverName;
        private string _instanceName;
        private int _portNumber;

        /// <summary>
        /// True until ServerName, InstanceName or PortNumber is assigned; GetPrintSchedulerClient
        /// then builds from these fields instead of configuration.
        /// </summary>
        protected internal bool _useConfigurationEndpoint = true;
        /// <summary>
        /// IP address or DNS name of the computer the Print Scheduler is running on
        /// </summary>
        public string ServerName
        {
            get 
            { 
                return _serverName; 
            }
            set
            {
                // A blank value restores the configured server name, but still counts as an
                // explicit endpoint.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _serverName = PrintSchedulerServiceClient.ServerName;
                }
                else
                {
                    _serverName = value;
                }

                _useConfigurationEndpoint = false;
            }
        }

        public string InstanceName
        {
            get
            {
                return _instanceName;
            }
            set
            {
                // A blank value restores the configured instance name, but still counts as an
                // explicit endpoint.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _instanceName = PrintSchedulerServiceClient.ServiceInstanceName;
                }
                else
                {
                    _instanceName = value;
                }

                _useConfigurationEndpoint = false;
            }
        }

        /// <summary>
        /// Gets or sets the server port the Print Scheduler is running on.
        /// </summary>
        public int PortNumber
        {
            get
            {
                return _portNumber;
            }
            set
            {
                // Zero or negative restores the configured port, but still counts as an explicit
                // endpoint.
                if (value <= 0)
                {
                    _portNumber = PrintSchedulerServiceClient.Port;
                }
                else
                {
                    _portNumber = value;
                }

                _useConfigurationEndpoint = false;
            }
        }

        /// <summary>
        /// Set to true to have actions be impersonated on the service side
        /// when NetNamedPipes communication is chosen
        /// </summary>
        public bool UseImpersonation { get; set; }

        /// <summary>
        /// In the event that the print engine dies during a print, the Print Scheduler service will attempt to resubmit the print operation up to this number of times.  
        /// </summary>
        public int MaximumRetriesOnEngineFailure { get; set; }

        #endregion

        /// <summary>
        /// Gets the results of the action
        /// Note: accessing this property will block the thread until the action completes.
        /// </summary>
        public T Result
        {
            get
            {
                try
                {
                    // Before Run there is no task, so a default T comes back without blocking.
                    if (_tplTask != null)
                    {
                        return _tplTask.Result;
                    }

                    return new T();
                }
                catch (AggregateException)
                {
                    // Task.Result wraps any exception from OnRun, cancellation included, in
                    // AggregateException; every such case is reported as Cancelled rather than
                    // rethrown.
                    T temp = new T();
                    temp.Status = ActionStatus.Cancelled;
                    return temp;
                }
            }
        }

        /// <summary>
        /// Runs the action in a tpl task
        /// </summary>
        private void RunInTplThread(CancellationToken token)
        {
            // A new task starts only when none exists or the previous one has ended; calling Run
            // while a task is running does nothing.
            if (_tplTask == null || _tplTask.Status == TaskStatus.Canceled ||
                _tplTask.Status == TaskStatus.Faulted || _tplTask.Status == TaskStatus.RanToCompletion)
            {
                // The old source is disposed only here, once its task has ended.
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;

                // With a caller token, no own source is kept, so Cancel has no effect;
                // cancellation must then come from the caller's source.
                CancellationToken cancToken = token;

                //create own cancellation source if cancellation cannot be supported by the cancellationtoken passed
                if (token == CancellationToken.None)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                    cancToken = _cancellationTokenSource.Token;
                }

                // The token is also given to StartNew, so a token already cancelled leaves the
                // task Canceled without OnRun running.
                _tplTask = Task.Factory.StartNew<T>(() => OnRun(cancToken), cancToken);
            }
        }

        /// <summary>
        /// Runs the action asynchronously in a different thread.
        /// </summary>
        public void Run()
        {
            RunInTplThread(CancellationToken.None);
        }

        /// <summary>
        /// Runs the action asynchronously in a different thread and supports cancellation via CancellationTokenSource
        /// </summary>
        public void Run(CancellationToken token)
        {
            RunInTplThread(token);
        }

        /// <summary>
        /// Runs the action synchronously in the calling thread
        /// </summary>
        public T RunSynchronous()
        {
            // Runs without a task or token, so Cancel, Wait and Result do not see this run.
            return OnRun(CancellationToken.None);
        }

        /// <summary>
        /// Waits until the action completes
        /// </summary>
        public bool Wait()
        {
            // A timeout of -1 waits indefinitely.
            return Wait(-1);
        }

        /// <summary>
        /// Waits for the action to complete or until the timeout period expires
        /// </summary>
        public bool Wait(int timeOut)
        {
            //Only wait if the task is running
            if (_tplTask != null)
            {
                return _tplTask.Wait(timeOut);
            }

            // False when Run was never called, the same value as a timeout.
            return false;
        }

        /// <summary>
        /// Waits until the action completes or the CancellationToken signals cancel
        /// </summary>
        public void Wait(CancellationToken token)
        {
            // CancellationToken.None can never signal, so the untimed wait is used.
            if (token == CancellationToken.None)
            {
                Wait();
                return;
            }

            if (_tplTask != null)
            {
                // Throws OperationCanceledException if the token fires first; exceptions from the
                // task come out as AggregateException.
                _tplTask.Wait(token);
            }
        }

        /// <summary>
        /// Cancel the action
        /// </summary>
        public virtual void Cancel()
        {
            // Only a source created by Run() without a token exists here; otherwise this is a
            // no-op.
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
            }
        }

        #endregion

        #endregion

        #region Helpers

        /// <summary>
        /// Transforms the Print Service's Task Status into an Action Status
        /// </summary>
        /// <param name="printServiceTaskStatus"></param>
        /// <returns></returns>
        protected internal ActionStatus GetActionStatusFromPrintServiceTaskStatus(PrintSchedulerTaskStatus printServiceTaskStatus)
        {
            // Unmapped statuses throw, so a new service status needs a case here.
            switch (printServiceTaskStatus)
            {
                case PrintSchedulerTaskStatus.Created:
                    return ActionStatus.Created;
                case PrintSchedulerTaskStatus.Failure:
                    return ActionStatus.Failure;
                case PrintSchedulerTaskStatus.Started:
                    return ActionStatus.Started;
                case PrintSchedulerTaskStatus.Submitted:
                    return ActionStatus.Submitted;
                case PrintSchedulerTaskStatus.Success:
                    return ActionStatus.Success;
                case PrintSchedulerTaskStatus.Timeout:
                    return ActionStatus.Timeout;
                default:
                    throw new NotImplementedException(string.Format("The print scheduler service task status '{0}' has not been implemented.", printServiceTaskStatus.ToString()));
            }
        }

        /// <summary>
        /// True when the Print Service's task status is final: Success, Failure or Timeout
        /// </summary>
        /// <param name="printServiceTaskStatus"></param>
        /// <returns></returns>
        protected internal static bool IsTerminalStatus(PrintSchedulerTaskStatus printServiceTaskStatus)
        {
            // Created, Submitted and Started are not terminal; polling continues while one of them
            // is returned.
            return printServiceTaskStatus == PrintSchedulerTaskStatus.Success || printServiceTaskStatus == PrintSchedulerTaskStatus.Failure
                || printServiceTaskStatus == PrintSchedulerTaskStatus.Timeout;
        }

        /// <summary>
        /// Converts a Print Service Task Message into an ActionMessage
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        protected internal ActionMessage ConvertPrintServiceMessageToActionMessage(PrintSchedulerTaskMessage message)
        {
            return new ActionMessage
            {
                Category = message.Category,
                ID = message.ID,
                Text = message.Text,
                Severity = ConvertPrintServiceMessageSeverityToActionSeverity(message.Severity)
            };
        }

        /// <summary>
        /// Converts a Print Service Task's Message Severity to an ActionMessage.MessageSeverity
        /// </summary>
        /// <param name="severity"></param>
        /// <returns></returns>
        protected internal ActionMessage.MessageSeverity ConvertPrintServiceMessageSeverityToActionSeverity(MessageSeverity severity)
        {
            switch (severity)
            {
                case MessageSeverity.Error:
                    return ActionMessage.MessageSeverity.Error;
                case MessageSeverity.Information:
                    return ActionMessage.MessageSeverity.Information;
                case MessageSeverity.Warning:
                    return ActionMessage.MessageSeverity.Warning;
                default:
                    throw new NotImplementedException(string.Format("The print scheduler service message severity '{0}' has not been implemented.", severity.ToString()));
            }
        }

        /// <summary>
        /// Converts an ExportImage.ExportColorDepth to a Scheduler.ColorDepth
        /// </summary>
        /// <returns></returns>
        protected internal static ColorDepth ConvertExportColorDepthToServiceColorDepth(ExportImage.ExportColorDepth colorDepth)
        {
            // Unmapped depths fall back to 24-bit instead of throwing, unlike the status and
            // severity maps.
            switch (colorDepth)
            {
                case ExportImage.ExportColorDepth.ColorDepth16:
                    return ColorDepth.ColorDepth16;
                case ExportImage.ExportColorDepth.ColorDepth24bit:
                    return ColorDepth.ColorDepth24bit;
                case ExportImage.ExportColorDepth.ColorDepth256:
                    return ColorDepth.ColorDepth256;
                case ExportImage.ExportColorDepth.Mono:
                    return ColorDepth.Mono;
                default:
                    return ColorDepth.ColorDepth24bit;
            }
        }

        internal PrintSchedulerServiceClient GetPrintSchedulerClient()
        {
            // Without UseImpersonation the service may only identify the caller, not act as it.
            var impersonation = UseImpersonation ? System.Security.Principal.TokenImpersonationLevel.Impersonation : System.Security.Principal.TokenImpersonationLevel.Identification;

            if (_useConfigurationEndpoint)
            {
                // A blank server name and port 0 make CreateClient resolve the endpoint from
                // configuration.
                return PrintSchedulerServiceClient.CreateClient("", 0, "", impersonationLevel: impersonation);
            }
            // The fields already have blanks replaced by configured defaults, so every part is
            // set.
            return PrintSchedulerServiceClient.CreateClient(ServerName, PortNumber, InstanceName, impersonation);
        }

        #endregion
    }
}
