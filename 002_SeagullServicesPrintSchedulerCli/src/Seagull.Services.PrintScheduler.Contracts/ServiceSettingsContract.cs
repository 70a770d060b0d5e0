/*
 * Settings of the Print Scheduler service, read and written through the ServiceSettings property
 * of IPrintSchedulerService. Each name joins a settings group (PrintEngine, Cache or Recovery) and
 * a setting with an underscore.
 */
using System.Runtime.Serialization;

namespace Seagull.Services.PrintScheduler.Contracts
{
    /// <summary>
    /// The configuration settings of the Print Scheduler service; a value that is not set is null
    /// </summary>
    [DataContract]
    public class ServiceSettingsContract
    {
        [DataMember]
        public int? PrintEngine_NumberOfPrintEngines { get; set; }

        /// <summary>
        /// An int rather than an enum, so any integer passes serialization and its meaning is left
        /// to the service.
        /// </summary>
        [DataMember]
        public int? PrintEngine_RestartMethod { get; set; }

        [DataMember]
        public string PrintEngine_StartupCommand { get; set; }

        [DataMember]
        public int? PrintEngine_DesktopHeap { get; set; }

        [DataMember]
        public bool? PrintEngine_Recoverable { get; set; }

        [DataMember]
        public string PrintEngine_RecoverableQueueName { get; set; }

        [DataMember]
        public int? Cache_OpenDocumentLimit { get; set; }

        [DataMember]
        public int? Cache_OpenDocumentIdleTime { get; set; }

        [DataMember]
        public int? Cache_OpenDocumentRefreshTime { get; set; }

        [DataMember]
        public bool? Recovery_TerminateAndRestartUnresponsivePrintEngine { get; set; }

        /// <summary>
        /// Measured in milliseconds, unlike the Cache times, whose names give no unit.
        /// </summary>
        [DataMember]
        public int? Recovery_TimeBeforeRestartMilliseconds { get; set; }

        [DataMember]
        public bool? Recovery_ResendFailedJobs { get; set; }

        [DataMember]
        public int? Recovery_ResendFailedJobsRetries { get; set; }
    }
}
