using System.IO;
using System.Xml.Serialization;

namespace Seagull.Framework.Serialization
{
    /// <summary>
    /// Converts objects to and from XML strings with the XmlSerializer
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Serializes the object to an XML string
        /// </summary>
        public static string ToString(object value)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Deserializes an object of type T from the XML string
        /// </summary>
        public static T FromString<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
