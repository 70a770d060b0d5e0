using System;
using System.Runtime.Serialization;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Represents an exception that can occur in a Print Scheduler action
    /// </summary>
    /// <remarks>All lanuage bindings <see cref="Contracts.PrintEngineException"/> into a ActionException property of a Result object</remarks>
    public class ActionException : Exception
    {
        /// <summary>
        /// The explicit numbers mark each case. Unknown sits apart from the sequential codes as the
        /// catch-all. Every ActionException starts with Unknown until a caller or subclass assigns
        /// another code.
        /// </summary>
        public enum PrintEngineExceptionErrorCode
        {
            /// <summary> This exception occurs when an automation client or application has setup file 
            /// information that does not align to the edition of the BarTender program installed on the 
            /// user’s computer. Resolution: Ensure setup file is correct and BarTender edition is correct.</summary>
            WrongEdition = 0,
            /// <summary>This exception occurs when an automation client or application attempts to use 
            /// resources of BarTender Engine that have not been started. Resolution: Start the engine.</summary>
            NotStarted = 1,
            /// <summary>This exception occurs when an automation client or application attempts to Close a 
            /// BarTender Format. Format is not open.</summary>
            NotAssosciatedWithPrintEngine = 2,
            /// <summary>This exception occurs when BarTender Engine fails to start.</summary>
            FailedStart = 3,
            /// <summary>This exception occurs when an Access Denied error is encountered by the COM+ object. 
            /// Resolution: Verify user account identity has permission to run BarTender Print Engine COM.</summary>
            AccessDenied = 4,
            /// <summary>This exception occurs when the automation client or application attempts to obtain 
            /// the license server code but a connection cannot be established.</summary>
            LicenseCannotBeVerified = 5,
            /// <summary>This exception occurs when BarTender Engine cannot respond in the timeout specified 
            /// which usually indicates a file on the computer or network is locked. Resolution: Check to see 
            /// what program could be holding on to files used by BarTender.</summary>
            Unresponsive = 6,
            /// <summary>This exception occurs when a user password is required. Resolution: Add the password 
            /// to the call or close the version(s) of BarTender that is holding the document.</summary>
            PasswordRequired = 7,
            /// <summary> This exception occurs when an incorrect password for a label format document is inserted.
            /// Resolution: Supply the correct password.</summary>
            IncorrectPasswordSpecified = 8,
            /// <summary>This exception occurs when the specified file is not found. Resolution: Check path and filename.</summary>
            FileNotFound = 9,
            /// <summary>This exception occurs when a decryption key for a label format document is missing. 
            /// Resolution: Ensure that the key is copied to the machine.</summary>
            DecryptionKeyNotFound = 10,
            /// <summary>This exception occurs when the printer attempts to open a label format document saved
            /// with a newer version, which is not supported. Resolution: Update your printer.</summary>
            NewerDocumentVersion = 11,
            /// <summary>This exception occurs when Print Scheduler Service could not be contacted or we could not confirm Print Scheduler Service are responsive from a ping.</summary>
            ServiceNotReachable = 12,
            /// <summary>Catch all exception for cases where a specific code was not provided.</summary>
            Unknown = 999
        }

        /// <summary>
        /// Always Unknown straight after construction, because every constructor calls Initialize.
        /// OnRun methods overwrite it with the code the service reports. ServiceConnectionException
        /// overwrites it in its own constructors.
        /// </summary>
        public PrintEngineExceptionErrorCode ErrorCode
        { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionException"/> class.
        /// </summary>
        public ActionException()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the action exception..</param>
        public ActionException(string message)
            : base(message)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the action exception..</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException is not a null referenc (<see langword="Nothing"/> in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
        public ActionException(string message, Exception innerException)
            : base(message, innerException)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Exception class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown..</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">
        /// The class name is null or <see cref="P:System.Exception.HResult"/> is zero (0).
        /// </exception>
        /// <exception cref="T:System.Runtime.Serialization.SerializationException">
        /// The class name is null or <see cref="P:System.Exception.HResult"/> is zero (0).
        /// </exception>
        public ActionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // ErrorCode is not read from info. A deserialized instance therefore reports Unknown,
            // whatever code the serialized exception carried.
            Initialize();
        }

        /// <summary>
        /// The default code is set in one place so that all four constructors agree. A subclass
        /// that needs another default assigns it in its own constructor body, which runs after
        /// this.
        /// </summary>
        void Initialize()
        {
            ErrorCode = PrintEngineExceptionErrorCode.Unknown;
        }
    }
}
