using System;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Represents an exception that is caused when there is a communication problem while using Print Scheduler Actions.
    /// </summary>
    public class ServiceConnectionException : ActionException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceConnectionException"/> class.
        /// </summary>
        public ServiceConnectionException()
        {
            // These bodies run after ActionException.Initialize, so ServiceNotReachable replaces
            // the Unknown code set there.
            ErrorCode = PrintEngineExceptionErrorCode.ServiceNotReachable;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceConnectionException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the exception.</param>
        public ServiceConnectionException(string message) 
            : base(message)
        {
            ErrorCode = PrintEngineExceptionErrorCode.ServiceNotReachable;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceConnectionException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the exception.</param>
        /// <param name="innerException">The exception that caused this exception to be thrown.</param>
        public ServiceConnectionException(string message, Exception innerException) 
            : base(message, innerException)
        {
            ErrorCode = PrintEngineExceptionErrorCode.ServiceNotReachable;
        }
    }
}
