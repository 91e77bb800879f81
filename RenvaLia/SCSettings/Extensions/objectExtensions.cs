/*
 * XML round-trip helpers built on XmlSerializer: ToXML writes any value as indented text, and
 * FromXML reads such text back into a reference type. Both build a new serializer for typeof(T) on
 * each call.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SCSettings.Extensions
{
    public static class objectExtensions
    {
        public static string ToXML<T>(this T value)
        {
            // A null value yields an empty string instead of an XML document.
            if (value == null)
            {
                return string.Empty;
            }

            try
            {
                var xmlSerializerSettings = new XmlWriterSettings()
                {
                    Indent = true,
                    IndentChars = "  ",
                    NewLineChars = "\r\n",
                    NewLineHandling = NewLineHandling.Replace
                };

                var xmlSerializer = new XmlSerializer(typeof(T));
                using (var stringWriter = new StringWriter())
                {
                    using (var xmlWriter = XmlWriter.Create(stringWriter, xmlSerializerSettings))
                    {
                        xmlSerializer.Serialize(xmlWriter, value);
                        return stringWriter.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any serializer failure is rethrown wrapped, with the original exception kept as
                // InnerException.
                throw new Exception("An error occurred", ex);
            }
        }

        public static T FromXML<T>(this string xmlStr) where T : class
        {
            using (var memoryStream = new MemoryStream())
            {
                using (StreamWriter streamWriter = new StreamWriter(memoryStream, Encoding.Unicode))
                {
                    // Trim drops whitespace before the XML declaration, which the Document
                    // conformance level rejects; a null input throws NullReferenceException here.
                    streamWriter.Write(xmlStr.Trim());
                    streamWriter.Flush();
                    // Rewinding makes the reader start at the first written byte rather than at
                    // the end of the stream.
                    memoryStream.Position = 0;
                    var xmlReaderSettings = new XmlReaderSettings()
                    {
                        ConformanceLevel = ConformanceLevel.Document
                    };

                    XmlReader reader = XmlReader.Create(memoryStream, xmlReaderSettings);
                    // The as cast returns null rather than throwing if the result is not a T;
                    // malformed XML still throws.
                    return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
                }
            }            
        }
    }
}
