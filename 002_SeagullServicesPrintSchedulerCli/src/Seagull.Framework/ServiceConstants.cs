namespace Seagull.Framework.Services
{
    /// <summary>
    /// Constants shared by the services and their clients
    /// </summary>
    public static class ServiceConstants
    {
        /// <summary>
        /// The port a service listens on when none is configured
        /// </summary>
        public const int DefaultServicePort = 5160;
    }
}
