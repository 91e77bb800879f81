/*
 * Generic XML round-trip helpers. ToXML serializes any value into an indented string, and FromXML
 * parses such a string back into a typed object. Settings export and import use them. Because
 * ToXML writes through a StringWriter, its declaration names UTF-16, and FromXML re-encodes the
 * text as UTF-16 so the bytes match that declaration.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Pipe_Network_Structure_Report_Settings.Extensions
{
    public static class objectExtensions
    {
        public static string ToXML<T>(this T value)
        {
            // A null value gives an empty string, not an exception.
            if (value == null)
                return string.Empty;

            try
            {
                var xmlSettings = new XmlWriterSettings()
                {
                    Indent = true,
                    IndentChars = "  ",
                    NewLineChars = "\r\n",
                    NewLineHandling = NewLineHandling.Replace,
                };
                var xmlns = new XmlSerializer(typeof(T));
                using var textWriter = new StringWriter();
                using (var xmlWriter = XmlWriter.Create(textWriter, xmlSettings))
                {
                    xmlns.Serialize(xmlWriter, value);
                    return textWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                // Any serializer failure, such as a type XmlSerializer cannot handle, is rethrown
                // as a general Exception with the original as its inner exception.
                throw new Exception("An error occurred", ex);
            }
        }

        /// <summary>
        /// The string must not be null, because Trim is called on it. Malformed XML or an
        /// unexpected root element makes Deserialize throw.
        /// </summary>
        public static T FromXML<T>(this string xmlStr) where T : class
        {
            using var memoryStream = new MemoryStream();
            using var streamWriter = new StreamWriter(memoryStream, Encoding.Unicode);
            // Trim removes leading whitespace, because document conformance rejects anything
            // before the XML declaration.
            streamWriter.Write(xmlStr.Trim());
            streamWriter.Flush();
            // Rewinds so that the reader starts at the byte-order mark StreamWriter wrote, which
            // tells it the encoding.
            memoryStream.Position = 0;
            XmlReader reader = XmlReader.Create(memoryStream, new XmlReaderSettings()
            {
                ConformanceLevel = ConformanceLevel.Document
            });
            return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
        }
    }
}
