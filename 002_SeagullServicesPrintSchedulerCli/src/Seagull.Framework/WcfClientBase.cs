using System;
using System.Security.Principal;
using System.ServiceModel;

namespace Seagull.Framework.Services.Client
{
    /// <summary>
    /// Base class of the Wcf service clients: owns the channel factory and the channel to the service
    /// </summary>
    /// <typeparam name="T">The service contract</typeparam>
    public abstract class WcfClientBase<T> : IDisposable where T : class
    {
        private readonly ChannelFactory<T> _factory;

        /// <summary>
        /// Connects to the default endpoint of the contract in the .config file
        /// </summary>
        protected WcfClientBase()
            : this("*", TokenImpersonationLevel.Identification)
        {
        }

        /// <summary>
        /// Connects to the endpoint with the supplied name in the system.serviceModel/client section of the .config file
        /// </summary>
        protected WcfClientBase(string endpointConfigurationName, TokenImpersonationLevel impersonationLevel)
            : this(new ChannelFactory<T>(endpointConfigurationName), impersonationLevel)
        {
        }

        /// <summary>
        /// Connects over http to the service instance on the supplied server and port
        /// </summary>
        protected WcfClientBase(string serverName, int portNumber, string serviceInstanceName, TokenImpersonationLevel impersonationLevel)
            : this(new ChannelFactory<T>(new BasicHttpBinding(), new EndpointAddress(string.Format("http://{0}:{1}/{2}/PrintScheduler", serverName, portNumber, serviceInstanceName))), impersonationLevel)
        {
        }

        private WcfClientBase(ChannelFactory<T> factory, TokenImpersonationLevel impersonationLevel)
        {
            _factory = factory;
            _factory.Credentials.Windows.AllowedImpersonationLevel = impersonationLevel;
            Channel = _factory.CreateChannel();
        }

        /// <summary>
        /// The channel the service operations are called on
        /// </summary>
        protected T Channel { get; private set; }

        /// <summary>
        /// Closes the channel and its factory, or aborts them when they can not be closed
        /// </summary>
        public void Dispose()
        {
            ICommunicationObject channel = (ICommunicationObject)Channel;
            try
            {
                channel.Close();
                _factory.Close();
            }
            catch (Exception)
            {
                channel.Abort();
                _factory.Abort();
            }
        }
    }
}
