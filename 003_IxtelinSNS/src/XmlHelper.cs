/*
 * Converts objects to and from XML with XmlSerializer, targeting a string, a stream or a file.
 * Every write path drops the default namespace declarations, and the stream path writes indented
 * UTF-8. Every read path ends in the string overload of Deserialize, so DTD prohibition applies to
 * strings, streams and files alike. The async variants either run the synchronous method on a task
 * or, for streams, read the text asynchronously and then parse it synchronously.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Ixtelin.SNS
{
    public static class XmlHelper
    {
        #region Serialize to string methods

        public static string Serialize(object objectToSerialize)
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                // Mapping the empty prefix to the empty namespace keeps the serializer from adding
                // its default xsi and xsd declarations to the root element.
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add(String.Empty, String.Empty);
                XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType());
                serializer.Serialize(stringWriter, objectToSerialize, namespaces);
                // StringWriter reports UTF-16, so the XML declaration in the returned string names
                // utf-16 rather than UTF-8.
                return stringWriter.ToString();
            }
        }

        public static async Task<string> SerializeAsync(object objectToSerialize)
        {
            // The serialization itself is synchronous and runs on a task, so any exception
            // surfaces when the task is awaited.
            return await Task<string>.Factory.StartNew(() => Serialize(objectToSerialize));
        }
        #endregion

        #region Serialize to file methods
        public static void Serialize(string filePath, object objectToSerialize)
        {
            // FileMode.Create makes a new file or truncates an existing one, so earlier content is
            // replaced rather than appended to.
            using (FileStream fileStream = File.Open(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                Serialize(fileStream, objectToSerialize);
            }
        }

        public static async Task SerializeAsync(string filePath, object objectToSerialize)
        {
            await Task.Factory.StartNew(() => Serialize(filePath, objectToSerialize));
        }

        #endregion

        #region Serialize to Stream methods

        public static void Serialize(Stream stream, object objectToSerialize)
        {    
            // Disposing the XmlTextWriter also closes the caller's stream. Encoding.UTF8 writes a
            // byte order mark before the XML.
            using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stream, Encoding.UTF8))
            {
                xmlTextWriter.Indentation = 2;
                xmlTextWriter.Formatting = Formatting.Indented;
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add(String.Empty, String.Empty);
                XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType());
                serializer.Serialize(xmlTextWriter, objectToSerialize, namespaces);
            }
        }

        public static async Task SerializeAsync(Stream stream, object objectToSerialize)
        {
            await Task.Factory.StartNew(() => Serialize(stream, objectToSerialize));
        }

        #endregion

        #region Deserialize form string methods

        public static T Deserialize<T>(string xmlString)
        {
            using (StringReader stringReader = new StringReader(xmlString))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // A document containing a DOCTYPE causes an XmlException instead of being
                // processed. With a null resolver, no external resources are fetched.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader xmlReader = XmlReader.Create(stringReader, settings))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                    return (T)xmlSerializer.Deserialize(xmlReader);
                }
            }
        }

        public static async Task<T> DeserializeAsync<T>(string xmlString)
        {
            return await Task<T>.Factory.StartNew(() => Deserialize<T>(xmlString));
        }

        #endregion

        #region Deserialize form Stream methods

        public static T Deserialize<T>(Stream stream)
        {
            // Disposing the reader closes the passed stream. The text is decoded by byte order
            // mark, falling back to UTF-8.
            using (StreamReader streamReader = new StreamReader(stream))
            {
                string xmlString = streamReader.ReadToEnd();
                T xmlObject = Deserialize<T>(xmlString);
                return xmlObject;
            }
        }

        public static async Task<T> DeserializeAsync<T>(Stream stream)
        {
            using (StreamReader streamReader = new StreamReader(stream))
            {
                // Only the read is asynchronous; parsing then runs synchronously on the awaiting
                // context.
                string xmlString = await streamReader.ReadToEndAsync();
                T xmlObject = Deserialize<T>(xmlString);
                return xmlObject;
            }
        }

        #endregion

        #region Deserialize form file methods

        public static T DeserializeFromFile<T>(string filePath)
        {
            // FileShare.Read lets other readers open the file at the same time but blocks writers
            // while it is being read.
            using (FileStream fileStream = File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                return Deserialize<T>(fileStream);
            }
        }

        public static async Task<T> DeserializeFromFileAsync<T>(string filePath)
        {
            return await Task<T>.Factory.StartNew(() => DeserializeFromFile<T>(filePath));
        }

        #endregion
    }
}
