using System.Security.Principal;
using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Represents the Print Engine Service Manager.
    /// A client class used to set up the URI and port to interact with the Print Scheduler WCF Service.
    /// </summary>
    public class PrintSchedulerServiceManager
    {
        private string _serverName;
        private int _portNumber;
        private string _instanceName;

        private PrintSchedulerServiceSettings _serviceSettings = new PrintSchedulerServiceSettings();
        /// <summary>
        /// Stays true until any of ServerName, PortNumber or InstanceName is set. While it is true,
        /// the three fields are ignored when creating clients.
        /// </summary>
        protected internal bool _useConfigurationEndpoint = true;

        /// <summary>
        /// Initializes an instance of the PrintSchedulerServiceManager to interact with the Print Print Scheduler Server.
        /// </summary>
        public PrintSchedulerServiceManager()
        {
            _serverName = PrintSchedulerServiceClient.ServerName;
            _portNumber = PrintSchedulerServiceClient.Port;
            _instanceName = PrintSchedulerServiceClient.ServiceInstanceName;
        }

        /// <summary>
        /// The same settings instance is returned every time. Reading it makes no service call.
        /// </summary>
        public PrintSchedulerServiceSettings Settings
        {
            get
            {
                return _serviceSettings;
            }
        }

        /// <summary>
        /// Every read opens a new service client and queries the service. The value is not cached.
        /// </summary>
        public int RunningPrintEngines
        {
            get
            {
                using (PrintSchedulerServiceClient printSchedulerServiceClient = GetPrintSchedulerSerivceClient())
                {
                    PrintServiceInfo printServiceInfo = printSchedulerServiceClient.GetPrintServiceInfo();

                    return printServiceInfo.PrintEngineCount;
                }
            }
        }

        public string ServerName 
        {
            get
            {
                return _serverName;
            }
            set
            {
                // A blank name falls back to the client default but still switches to the explicit
                // endpoint. For example, ServerName = "" stores the default name and clears
                // _useConfigurationEndpoint.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _serverName = PrintSchedulerServiceClient.ServerName;
                }
                else
                {
                    _serverName = value;
                }

                //If the construct with implicit defaults are used, make sure the 
                // user has not set a value of their own to override the default.
                _useConfigurationEndpoint = false;
            }
        }

        public int PortNumber 
        {
            get
            {
                return _portNumber;
            }
            set
            {
                // Zero or negative ports fall back to the default port. For example, -1 stores
                // PrintSchedulerServiceClient.Port.
                if (value <= 0)
                {
                    _portNumber = PrintSchedulerServiceClient.Port;
                }
                else
                {
                    _portNumber = value;
                }

                //If the construct with implicit defaults are used, make sure the 
                // user has not set a value of their own to override the default.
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
                if (string.IsNullOrWhiteSpace(value))
                {
                    _instanceName = PrintSchedulerServiceClient.ServiceInstanceName;
                }
                else
                {
                    _instanceName = value;
                }

                //If the construct with implicit defaults are used, make sure the 
                // user has not set a value of their own to override the default.
                _useConfigurationEndpoint = false;
            }
        }

        /// <summary>
        /// Each call creates and disposes its own client.
        /// </summary>
        public void Start()
        {
            using (PrintSchedulerServiceClient printSchedulerServiceClient = GetPrintSchedulerSerivceClient())
            {
                printSchedulerServiceClient.Start();
            }
        }

        public void Stop(int timeout, bool forceTerminate)
        {
            using (PrintSchedulerServiceClient printSchedulerServiceClient = GetPrintSchedulerSerivceClient())
            {
                printSchedulerServiceClient.Stop(timeout, forceTerminate);
            }
        }

        public bool LoadServiceSettingsDocument(string xmlDocument)
        {
            using (PrintSchedulerServiceClient printSchedulerServiceClient = GetPrintSchedulerSerivceClient())
            {
                LoadServiceSettingsDocumentRequest request = new LoadServiceSettingsDocumentRequest() 
                {
                    XmlDocument = xmlDocument
                };

                var response = printSchedulerServiceClient.LoadServiceSettingsDocument(request);
                // A false Success is returned as-is rather than raised as an exception.
                return response.Success;
            }
        }

        private PrintSchedulerServiceClient GetPrintSchedulerSerivceClient()
        {
            // The configuration path passes no server, port or instance. Both paths request
            // Identification, which lets the service identify the caller but not impersonate it.
            if (_useConfigurationEndpoint)
            {
                return PrintSchedulerServiceClient.CreateClient(
                    string.Empty,
                    0,
                    string.Empty,
                    TokenImpersonationLevel.Identification);
            }
            else
            {
                return PrintSchedulerServiceClient.CreateClient(
                     _serverName,
                     _portNumber,
                    _instanceName,
                    TokenImpersonationLevel.Identification);
            }
        }
    }
}
