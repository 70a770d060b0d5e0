using System;
using System.ServiceModel;
using Seagull.Framework;
using Seagull.Framework.Services;
using Seagull.Framework.Services.Client;
using Seagull.Services.PrintScheduler.Contracts;
using Seagull.Framework.Extensions;
using Seagull.Framework.Services.Host;
using System.Configuration;
using System.ServiceModel.Configuration;
using System.Security.Principal;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Client wrapper for the print scheduler service.  This class will automatically construct its proxy using the settings on the .Net config file
    /// </summary>
    /// 
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001")]
    internal partial class PrintSchedulerServiceClient : WcfClientBase<IPrintSchedulerService>, IPrintSchedulerService
    {
        #region Constructors

        /// <summary>
        /// Private constructor.  Use CreateClient() to construct this client
        /// </summary>
        private PrintSchedulerServiceClient() { }

        /// <summary>
        /// Proxy built from a named endpoint in system.serviceModel/client.
        /// </summary>
        private PrintSchedulerServiceClient(string endpointConfigurationName, TokenImpersonationLevel impersonationLevel)
            : base(endpointConfigurationName, impersonationLevel) { }

        /// <summary>
        /// Proxy built from explicit address parts.
        /// </summary>
        private PrintSchedulerServiceClient(string serverName, int portNumber, string serviceInstanceName, TokenImpersonationLevel impersonationLevel)
            : base(serverName, portNumber, serviceInstanceName, impersonationLevel) { }
        
        /// <summary>
        /// Static factory method used to create a new instance of the Print Scheduler client
        /// </summary>
        /// <returns></returns>
        public static PrintSchedulerServiceClient CreateClient(string serverName = "", int portNumber = 0, string serviceInstanceName = "", 
            TokenImpersonationLevel impersonationLevel = TokenImpersonationLevel.Identification)
        {
            //If no Server Name was supplied, assume the config file is being used to locate the service
            if (string.IsNullOrWhiteSpace(serverName))
            {
                // Fills _endPointConfigurationName before it is tested.
                ReadConfiguration();

                // A client endpoint for the contract takes precedence over the appSettings
                // defaults.
                if (!string.IsNullOrWhiteSpace(_endPointConfigurationName))
                {
                    return new PrintSchedulerServiceClient(_endPointConfigurationName, impersonationLevel);
                }

                //no endpoint was configured, but we were able to resolve the default connection settings.  Fall back on this
                return new PrintSchedulerServiceClient(_serverName, _portNumber, ServiceInstanceName, impersonationLevel);
            }

            // A partial explicit address is completed from configuration; e.g. server "host1" with
            // port 0 uses the configured port, 5160 if nothing is configured.
            int port = portNumber > 0 ? portNumber : _portNumber;
            // A blank instance name falls back to ServiceInstanceName.
            string serviceName = string.IsNullOrWhiteSpace(serviceInstanceName) ? ServiceInstanceName : serviceInstanceName;

            return new PrintSchedulerServiceClient(serverName, port, serviceName, impersonationLevel);
        }

        #endregion

        #region Static Properties

        /// <summary>
        /// The server the print scheduler is running on
        /// </summary>
        public static string ServerName
        {
            get
            {
                // Reading configuration first lets a configured endpoint's host replace the
                // appSettings default.
                ReadConfiguration();
                return _serverName;
            }
        }

        /// <summary>
        /// The port the print scheduler is running on
        /// </summary>
        public static int Port
        {
            get
            {
                ReadConfiguration();
                return _portNumber; 
            }
        }

        /// <summary>
        /// The Wcf Instance name that was returned from the Wcf Domain Cache
        /// </summary>
        public static string ServiceInstanceName
        {
            get
            {
                // Looked up on every access; a domain cache value wins over appSettings, whose
                // fallback is "Service".
                string serviceInstanceName = WcfDomainCache.GetValue("PrintSchedulerInstanceName") as string;

                //if the service instance name was not found in the domain cache, we should fall back on the config file
                if (string.IsNullOrWhiteSpace(serviceInstanceName))
                {
                    return AppConfigExtensions.Get<string>("ServiceSettings.DefaultInstanceName", "Service");
                }

                return serviceInstanceName;
            }
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Reads the server name and port number of the print scheduler from the appSettings or from the client endpoint configuration
        /// </summary>
        private static void ReadConfiguration()
        {
            // Parsed once per process; later changes to the config file are not picked up.
            if (!_haveReadConfigurationSettings)
            {
                ClientSection clientSection = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");

                //If the generated Wcf client config file exists, we'll parse its settings first.
                if (clientSection != null)
                {
                    // When several endpoints name the contract, the last one wins.
                    foreach (ChannelEndpointElement endpoint in clientSection.Endpoints)
                    {
                        // Case-sensitive match on the full contract name; an endpoint declared
                        // with a shorter name is not found.
                        if (string.Equals("Seagull.Services.PrintScheduler.Contracts.IPrintSchedulerService", endpoint.Contract))
                        {
                            _endPointConfigurationName = endpoint.Name;
                            // Host and port from the endpoint replace the appSettings defaults set
                            // in the field initializers.
                            _serverName = endpoint.Address.Host;
                            _portNumber = endpoint.Address.Port;
                        }
                    }
                }

                _haveReadConfigurationSettings = true;
            }
        }

        /// <summary>
        /// The initializers run before ReadConfiguration, so these hold the appSettings values
        /// (localhost and DefaultServicePort when absent) until an endpoint overrides them.
        /// </summary>
        private static bool _haveReadConfigurationSettings = false;
        private static string _endPointConfigurationName = string.Empty;
        private static string _serverName = AppConfigExtensions.Get<string>("ServiceSettings.DefaultServerName", "localhost");
        private static int _portNumber = AppConfigExtensions.Get<int>("ServiceSettings.DefaultPort", ServiceConstants.DefaultServicePort);

        #endregion

        #region IPrintSchedulerService Implementation

        /// <summary>
        /// Starts the print engines
        /// </summary>
        public void Start()
        {
            // Each member forwards to the WCF channel; communication exceptions reach the caller
            // unchanged.
            Channel.Start();
        }

        /// <summary>
        /// Stops the print engines.  Results are inconclusive if called off line from a Cancel() call
        /// </summary>
        /// <param name="timeout">Time to wait for the stop request to complete</param>
        /// <param name="forceTerminate">If true, forces the termination of any existing print jobs, else the stop request is queued up and every print job issued after the call will fail</param>
        public void Stop(Int32 timeout, Boolean forceTerminate)
        {
            Channel.Stop(timeout, forceTerminate);
        }

        /// <summary>
        ///  Process the supplied command line on the remote machine. This call is not tracked, so its up to the caller to check for success
        /// </summary>
        public CommandLineTaskResponse ProcessCommandLine(CommandLineTaskRequest commandLineRequest)
        {
            return Channel.ProcessCommandLine(commandLineRequest);
        }

        /// <summary>
        /// Sends a submit batch request to the service
        /// </summary>
        public BtBatchTaskResponse SubmitBtBatch(BtBatchTaskRequest request)
        {
            return Channel.SubmitBtBatch(request);
        }

        /// <summary>
        /// Sends a request to the service to get the status of a submit batch request
        /// </summary>
        public BtBatchTaskResponse GetBtBatchTask(Guid taskId)
        {
            return Channel.GetBtBatchTask(taskId);
        }

        /// <summary>
        /// Returns various bits of information describing the state the service and print engines were in when this function 
        /// request was made, please see PrintServiceInfo for individual property enumerations.
        /// </summary>
        /// <returns></returns>
        public PrintServiceInfo GetPrintServiceInfo()
        {
            return Channel.GetPrintServiceInfo();
        }

        /// <summary>
        /// Schedules a document or list of documents for printing. For multi-document requests, no new print job is spawned until
        /// all prior jobs are completed.  If ExportImageSettings is supplied, will also schedule a document for image export.
        /// </summary>
        public PrintTaskResponse Print(PrintTaskRequest request)
        {
            return Channel.Print(request);
        }

        /// <summary>
        /// Returns the PrintTaskResponse for the supplied PrintTaskRequest
        /// </summary>
        public PrintTaskResponse GetPrintTask(Guid taskId)
        {
            return Channel.GetPrintTask(taskId);
        }

        /// <summary>
        /// Returns information about the format, such as parameters and subString table
        /// </summary>
        public GetLabelInfoResponse RequestFormatInformation(GetLabelInfoRequest request)
        {
            return Channel.RequestFormatInformation(request);
        }

        /// <summary>
        /// Returns information about the format, such as parameters and subString table
        /// </summary>
        public GetLabelInfoResponse GetFormatInformation(Guid id)
        {
            return Channel.GetFormatInformation(id);
        }

        /// <summary>
        /// Schedules the supplied infomration to be converted into a BitmapSourceResponse object
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ExportFormatToImageResponse ExportFormatToImage(ExportFormatToImageRequest request)
        {
            return Channel.ExportFormatToImage(request);
        }

        /// <summary>
        /// Returns the image read from the supplied file name
        /// </summary>
        /// <returns></returns>
        public ExportFormatToImageResponse GetExportedFormatImage(Guid id)
        {
            return Channel.GetExportedFormatImage(id);
        }

        /// <summary>
        /// Exports a document preview
        /// </summary>
        public ExportPrintPreviewToImageResponse ExportPrintPreviewToImages(ExportPrintPreviewToImageRequest request)
        {
            return Channel.ExportPrintPreviewToImages(request);
        }

        /// <summary>
        /// Returns the image read from the supplied file name
        /// Note: This function deletes the resulting image in addition to the task object associated with it.  
        /// </summary>
        /// <returns></returns>
        public ExportPrintPreviewToImageResponse GetExportedPrintPreviewImages(Guid id)
        {
            return Channel.GetExportedPrintPreviewImages(id);
        }

        /// <summary>
        /// Returns a list of printers on the system
        /// </summary>
        public GetPrintersResponse GetPrinters(GetPrintersRequest request)
        {
            return Channel.GetPrinters(request);
        }

        /// <summary>
        /// Gets information about the settings for a a given print engine/printer
        /// </summary>
        public GetPrinterInfoResponse GetPrinterInfo(GetPrinterInfoRequest request)
        {
            return Channel.GetPrinterInfo(request);
        }

        /// <summary>
        /// Gets the status a print task
        /// </summary>
        public PrintSchedulerTaskStatus GetTaskStatus(Guid taskId)
        {
            return Channel.GetTaskStatus(taskId);
        }

        /// <summary>
        /// Removes a task from the tracking system
        /// </summary>
        public void RemoveTask(Guid taskId)
        {
            Channel.RemoveTask(taskId);
        }

        /// <summary>
        /// Contains various configuration settings for the service
        /// </summary>
        public ServiceSettingsContract ServiceSettings
        {
            get
            {
                return Channel.ServiceSettings;
            }
            set
            {
                // Each assignment is a service call, not a local change.
                Channel.ServiceSettings = value;
            }
        }

        /// <summary>
        /// Updates the settings of the service so that documents stored under an alternate folder can be previewed/printed/exported
        /// </summary>
        public LoadServiceSettingsDocumentResponse LoadServiceSettingsDocument(LoadServiceSettingsDocumentRequest request)
        {
            return Channel.LoadServiceSettingsDocument(request);
        }
        #endregion
    }
}
