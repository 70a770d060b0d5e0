using System;
using System.Linq;
using Seagull.Services.PrintScheduler.Contracts;
using System.Xml;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Security.Principal;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Provides the settings for print scheduler service.
    /// </summary>
    [Serializable]
    public class PrintSchedulerServiceSettings
    {
        private string _serverName;
        private int _portNumber;
        private string _instanceName;
        /// <summary>
        /// One contract object is shared by Cache, PrintEngine and Recovery. Save sends this field,
        /// and Load hands each section the replacement.
        /// </summary>
        private ServiceSettingsContract _serviceSettingsContract = new ServiceSettingsContract();
        
        /// <summary>
        /// True until the server name, port number or instance name is set; then false.
        /// </summary>
        protected internal bool _useConfigurationEndpoint = true; 

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintSchedulerServiceSettings"/> class.
        /// </summary>
        public PrintSchedulerServiceSettings()
        {
            // The sections are built over the same contract instance, so each works on the object
            // Save sends.
            Cache = new PrintSchedulerServiceCacheSettings(_serviceSettingsContract);
            PrintEngine = new PrintSchedulerServicePrintEngineSettings(_serviceSettingsContract);
            Recovery = new PrintSchedulerServiceRecoverySettings(_serviceSettingsContract);

            // Defaults come from the client's static values. They are not used to connect until a
            // property setter clears _useConfigurationEndpoint.
            _serverName = PrintSchedulerServiceClient.ServerName;
            _portNumber = PrintSchedulerServiceClient.Port;
            _instanceName = PrintSchedulerServiceClient.ServiceInstanceName;
        }

        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        /// <value>
        /// The name of the server.
        /// </value>
        public string ServerName 
        {
            get { return _serverName; }
            set 
            {
                //Default to sending the configuration endpoint.
                if (string.IsNullOrWhiteSpace(value))
                {
                    // A blank name falls back to the client default. The flag below is still
                    // cleared, so that default is then used as an explicit endpoint.
                    _serverName = PrintSchedulerServiceClient.ServerName;
                    
                }
                else { _serverName = value; }

                // Any assignment, even a blank one, switches connections to the values held here.
                _useConfigurationEndpoint = false;
            }
        }

        /// <summary>
        /// Gets or sets the port number.
        /// </summary>
        /// <value>
        /// The port number.
        /// </value>
        public int PortNumber 
        {
            get { return _portNumber; }
            set
            {
                //Default to sending the configuration endpoint.
                if(value <= 0)
                {
                    // Zero or negative falls back to the client's default port. The flag below is
                    // still cleared.
                    _portNumber = PrintSchedulerServiceClient.Port;
                }
                else { _portNumber = value; }

                _useConfigurationEndpoint = false;
            }
        }

        /// <summary>
        /// Gets or sets the name of the instance.
        /// </summary>
        /// <value>
        /// The name of the instance.
        /// </value>
        public string InstanceName 
        {
            get { return _instanceName; }
            set
            {
                //Default to sending the configuration endpoint.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _instanceName = PrintSchedulerServiceClient.ServiceInstanceName;   
                }
                else { _instanceName = value; }

                // Any assignment, even a blank one, switches connections to the values held here.
                _useConfigurationEndpoint = false;
            }
        }

        /// <summary>
        /// Gets or sets the cache settings.
        /// </summary>
        /// <value>
        /// The cache settings.
        /// </value>
        [XmlElement]
        public PrintSchedulerServiceCacheSettings Cache { get; set; }

        /// <summary>
        /// Gets or sets the print engine settings.
        /// </summary>
        /// <value>
        /// The print engine settings.
        /// </value> 
        [XmlElement]
        public PrintSchedulerServicePrintEngineSettings PrintEngine { get; set; }

        /// <summary>
        /// Gets or sets the recovery settings.
        /// </summary>
        /// <value>
        /// The recovery settings.
        /// </value>
        [XmlElement]
        public PrintSchedulerServiceRecoverySettings Recovery { get; set; }

        
        /// <summary>
        /// Saves the Print Scheduler Service settings to disk for use by the print scheduler service.
        /// </summary>
        public void Save()
        {
            using(PrintSchedulerServiceClient client = GetPrintSchedulerSerivceClient())
            {
                // The whole contract is sent in one assignment. Changes are pushed to the service
                // only by calling Save.
                client.ServiceSettings = _serviceSettingsContract;
            }
        }

        /// <summary>
        /// Loads The Print Scheduler Service settings and update the setting properties on this object.
        /// </summary>
        public void Load()
        {
            using (PrintSchedulerServiceClient client = GetPrintSchedulerSerivceClient())
            {
                //Populate settings object
                _serviceSettingsContract = client.ServiceSettings;
                Cache.Contract = _serviceSettingsContract;
                PrintEngine.Contract = _serviceSettingsContract;
                Recovery.Contract = _serviceSettingsContract;
            }
        }

        /// <summary>
        /// Converts the <see cref="PrintSchedulerServiceSettings"/>to an XML string, for storage.
        /// </summary>
        /// <returns>XML string description of the object</returns>
        public string ToXml()
        {
            return Framework.Serialization.Serializer.ToString(this);
        }

        /// <summary>
        /// Create a <see cref="PrintSchedulerServiceSettings"/> from an XML string, for loading.
        /// </summary>
        /// <returns>The <see cref="PrintSchedulerServiceSettings"/> represented by the string.</returns>
        public static PrintSchedulerServiceSettings FromXML(string xml)
        {
            // Null or empty is rejected. A whitespace-only string is passed on to the serializer.
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentException("The xml string must not be empty or null.");
            }
            return Framework.Serialization.Serializer.FromString<PrintSchedulerServiceSettings>(xml);
        }

        private PrintSchedulerServiceClient GetPrintSchedulerSerivceClient()
        {
            // While no endpoint property has been set, CreateClient gets a blank name, port 0 and
            // a blank instance instead of the values read in the constructor.
            if (_useConfigurationEndpoint)
            {
                return PrintSchedulerServiceClient.CreateClient("", 0, "", TokenImpersonationLevel.Identification);
            }
            else
            {
                // Identification lets the service identify the caller but not impersonate it.
                return PrintSchedulerServiceClient.CreateClient(_serverName, _portNumber, _instanceName, TokenImpersonationLevel.Identification);
            }
        }
    }
}
