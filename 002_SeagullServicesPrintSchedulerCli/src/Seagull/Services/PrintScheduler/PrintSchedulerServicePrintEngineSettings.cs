using System;
using System.Xml.Serialization;
using Seagull.Framework.Services;
using Seagull.Services.PrintScheduler.Contracts;
using Seagull.Framework.Services.Host;
using Seagull.Framework.Extensions;
using Seagull.Framework.Serialization;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Configurable settings used to configure the print engine underlying the print scheduler service
    /// </summary>
    [Serializable, XmlRoot("PrintEngine")]
    public class PrintSchedulerServicePrintEngineSettings
    {
        /// <summary>
        /// Hidden Constructor outside of the class
        /// </summary>
        internal PrintSchedulerServicePrintEngineSettings()
        {
            // Every property reads and writes through Contract, so it must not be null.
            Contract = new ServiceSettingsContract();
        }

        /// <summary>
        /// Wraps an existing ServiceSettingsContract
        /// </summary>
        internal PrintSchedulerServicePrintEngineSettings(ServiceSettingsContract serviceSettingsContract)
        {
            // The contract is wrapped, not copied; property changes write into the object passed
            // in.
            Contract = serviceSettingsContract;
        }

        /// <summary>
        /// This method converts the Settings Object to an XML String for serialization
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            return Serializer.ToString(this);
        }

        /// <summary>
        /// Converts a string of Xml text into a PrintEngineSettings object
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static PrintSchedulerServicePrintEngineSettings FromXML(string xml)
        {
            // Only null and empty are rejected here; whitespace or malformed XML fails inside the
            // deserializer.
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentException("The xml string must not be empty or null.");
            }

            return Serializer.FromString<PrintSchedulerServicePrintEngineSettings>(xml);
        }

        #region Contract

        /// <summary>
        /// Use this to hide methods and add them to the settings contract
        /// </summary>
        [XmlIgnore]
        internal ServiceSettingsContract Contract { get; set; }

        /// <summary>
        /// Number of print engines the printing service will spawn.  This proeprty also controls how many concurrent print tasks
        /// can be executed at once.
        /// </summary>
        [XmlAttribute]
        public Int32 NumberOfPrintEngines
        {
            // An unset value reads as 0 but setting always stores one, so a read-then-write round
            // trip makes it explicit.
            get { return Contract.PrintEngine_NumberOfPrintEngines.GetValueOrDefault(); }
            set { Contract.PrintEngine_NumberOfPrintEngines = value; }
        }

        /// <summary>
        /// Method this printing service uses to restart print engines. Recycle = Restart every 'x' number of prints, or on any engine failure
        /// </summary>
        [XmlAttribute]
        public RestartEngineMethod RestartEngineMethod
        {
            // An unset restart method reads as enum value 0.
            get { return (RestartEngineMethod)Contract.PrintEngine_RestartMethod.GetValueOrDefault(); }
            set { Contract.PrintEngine_RestartMethod = (Int32)value; }
        }

        /// <summary>
        /// The executable this printing service uses when starting print engines
        /// </summary>
        [XmlAttribute]
        public String EngineStartupCommand
        {
            get { return Contract.PrintEngine_StartupCommand; }
            set { Contract.PrintEngine_StartupCommand = value; }
        }

        /// <summary>
        /// The Desktop Heap Size, in KB, that will be allocated for Interactive users other than
        /// CSIDL_WINSTA0_LOGON.  Allocating a desktop heap sufficient to service the maximum
        /// number of potential sessions will guarantee resource availability.
        /// </summary>
        [XmlAttribute]
        public Int32 DesktopHeap
        {
            // Unset reads as 0.
            get { return Contract.PrintEngine_DesktopHeap.GetValueOrDefault(); }
            set { Contract.PrintEngine_DesktopHeap = value; }
        }


        /// <summary>
        /// True to allow this print engine to use a custom desktop heap based on DesktopHeap
        /// </summary>
        [XmlAttribute]
        public Boolean Recoverable
        {
            // Unset reads as false.
            get { return Contract.PrintEngine_Recoverable.GetValueOrDefault(); }
            set { Contract.PrintEngine_Recoverable = value; }
        }

        /// <summary>
        /// If supplied, is the alternate BarTender recoverable queue name to be used in desktop heap naming
        /// </summary>
        [XmlAttribute]
        public String RecoverableQueueName
        {
            get { return Contract.PrintEngine_RecoverableQueueName; }
            set { Contract.PrintEngine_RecoverableQueueName = value; }
        }
        #endregion
    }
}
