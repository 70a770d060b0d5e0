using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Seagull.Framework.Serialization;
using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// This is the root element to the print engine service caching document.
    /// The attributes if this class are used to modify print engine service's caching document.
    /// (PrintSchedulerServiceManager's Settings)
    /// </summary>
    [Serializable]
    [XmlRoot("Cache")]
    public class PrintSchedulerServiceCacheSettings
    {
        /// <summary>
        /// Starts with a fresh contract so the property accessors never dereference a null
        /// Contract.
        /// </summary>
        internal PrintSchedulerServiceCacheSettings()
        {
            Contract = new ServiceSettingsContract();
        }

        /// <summary>
        /// Initialize caching document settings by using the ServiceSettingsContract.
        /// </summary>
        /// <param name="serviceSettingsContract">The ServiceSettingsContract used to initialize caching document settings.</param>
        internal PrintSchedulerServiceCacheSettings(ServiceSettingsContract serviceSettingsContract)
        { 
            // Stores the given contract itself, so the setters below write straight into the
            // caller's object.
            Contract = serviceSettingsContract;
        }

        /// <summary>
        /// Not serialized. Only the three attributes below appear in the XML.
        /// </summary>
        [XmlIgnore]
        internal ServiceSettingsContract Contract { get; set; }

        [XmlAttribute]
        public int OpenDocumentLimit
        {
            // An unset value reads as 0, so ToXml writes it as 0. Reading that XML back stores an
            // explicit 0.
            get { return Contract.Cache_OpenDocumentLimit.GetValueOrDefault(); }
            set { Contract.Cache_OpenDocumentLimit = value; }
        }

        [XmlAttribute]
        public int OpenDocumentIdleTime
        {
            get { return Contract.Cache_OpenDocumentIdleTime.GetValueOrDefault(); }
            set { Contract.Cache_OpenDocumentIdleTime = value; }
        }

        [XmlAttribute]
        public int OpenDocumentRefreshTime
        {
            get { return Contract.Cache_OpenDocumentRefreshTime.GetValueOrDefault(); }
            set { Contract.Cache_OpenDocumentRefreshTime = value; }
        }

        public string ToXml()
        {
            return Serializer.ToString(this);
        }

        public static PrintSchedulerServiceCacheSettings FromXML(string xml)
        {
            // Null or empty input is rejected with ArgumentException before any parsing.
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentException("The xml string must not be empty or null.");
            }

            return Serializer.FromString<PrintSchedulerServiceCacheSettings>(xml);
        }
    }
}
