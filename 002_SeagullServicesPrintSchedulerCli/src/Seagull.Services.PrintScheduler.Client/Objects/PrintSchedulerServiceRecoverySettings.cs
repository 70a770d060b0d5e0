/*
 * Presents the print service's recovery settings as attributes of a "Recovery" XML element,
 * keeping every value in a wrapped ServiceSettingsContract rather than in fields of its own. Each
 * property reads the contract's nullable value and writes straight back to it. ToXml and FromXML
 * convert the object to and from XML text through the Serializer helper.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Seagull.Framework.Serialization;
using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// This is the root element to the print engine service recovery settings.
    /// The attributes if this class are used to modify print engine service's recovery settings.
    /// (PrintSchedulerServiceManager's Settings)
    /// </summary>
    [Serializable]
    [XmlRoot("Recovery")]
    public class PrintSchedulerServiceRecoverySettings
    {
        /// <summary>
        /// Starts from an empty contract so the property setters always have an object to write to.
        /// </summary>
        internal PrintSchedulerServiceRecoverySettings()
        {
            Contract = new ServiceSettingsContract();
        }

        /// <summary>
        /// Initialize recovery settings by using the ServiceSettingsContract.
        /// </summary>
        /// <param name="serviceSettingsContract">The ServiceSettingsContract used to initialize recovery settings.</param>
        internal PrintSchedulerServiceRecoverySettings(ServiceSettingsContract serviceSettingsContract)
        { 
            // Keeps the given contract itself rather than a copy, so setting a property here also
            // changes that contract.
            Contract = serviceSettingsContract;
        }

        /// <summary>
        /// Kept out of the XML, so only the four attribute properties are written, each reading and
        /// writing through this contract.
        /// </summary>
        [XmlIgnore]
        internal ServiceSettingsContract Contract { get; set; }

        [XmlAttribute]
        public bool TerminateAndRestartUnresponsivePrintEngine
        {
            get { return Contract.Recovery_TerminateAndRestartUnresponsivePrintEngine.GetValueOrDefault(); }
            set { Contract.Recovery_TerminateAndRestartUnresponsivePrintEngine = value; }
        }

        [XmlAttribute]
        public int TimeBeforeRestartMilliseconds
        {
            // GetValueOrDefault turns an unset value into 0, so a missing value and an explicit 0
            // read the same.
            get { return Contract.Recovery_TimeBeforeRestartMilliseconds.GetValueOrDefault(); }
            set { Contract.Recovery_TimeBeforeRestartMilliseconds = value; }
        }

        [XmlAttribute]
        public bool ResendFailedJobs
        {
            get { return Contract.Recovery_ResendFailedJobs.GetValueOrDefault(); }
            set { Contract.Recovery_ResendFailedJobs = value; }
        }

        [XmlAttribute]
        public int ResendFailedJobsRetries
        {
            get { return Contract.Recovery_ResendFailedJobsRetries.GetValueOrDefault(); }
            set { Contract.Recovery_ResendFailedJobsRetries = value; }
        }

        public string ToXml()
        {
            return Serializer.ToString(this);
        }

        public static PrintSchedulerServiceRecoverySettings FromXML(string xml)
        {
            // Null or empty input is rejected here, but whitespace-only text still reaches the
            // Serializer.
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentException("The xml string must not be empty or null.");
            }

            return Serializer.FromString<PrintSchedulerServiceRecoverySettings>(xml);
        }
    }
}
