// Stand-in for Ixtelin.WPF.Library's XmlHelper: XmlSerializer round trips through strings, streams and files.
// Errors reach the caller (ConfigService and the others catch them); a file is written only once the whole document is made.
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Ixtelin.WPF.Library.Helper
{
    public static class XmlHelper
    {
        public static string Serialize(object objectToSerialize)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(objectToSerialize.GetType()).Serialize(writer, objectToSerialize, EmptyNamespaces());
                return writer.ToString();
            }
        }

        public static Task<string> SerializeAsync(object objectToSerialize)
        {
            return Task.Run(() => Serialize(objectToSerialize));
        }

        public static void Serialize(string filePath, object objectToSerialize)
        {
            byte[] document;
            using (var buffer = new MemoryStream())
            {
                var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, IndentChars = "  " };
                using (XmlWriter writer = XmlWriter.Create(buffer, settings))
                {
                    new XmlSerializer(objectToSerialize.GetType()).Serialize(writer, objectToSerialize, EmptyNamespaces());
                }
                document = buffer.ToArray();
            }
            File.WriteAllBytes(filePath, document);
        }

        public static Task SerializeAsync(string filePath, object objectToSerialize)
        {
            return Task.Run(() => Serialize(filePath, objectToSerialize));
        }

        public static T Deserialize<T>(string xmlString)
        {
            using (var reader = new StringReader(xmlString))
            {
                return ReadXml<T>(reader);
            }
        }

        public static T Deserialize<T>(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                return ReadXml<T>(reader);
            }
        }

        public static T DeserializeFromFile<T>(string filePath)
        {
            using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Deserialize<T>(stream);
            }
        }

        public static Task<T> DeserializeFromFileAsync<T>(string filePath)
        {
            return Task.Run(() => DeserializeFromFile<T>(filePath));
        }

        private static T ReadXml<T>(TextReader textReader)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(textReader, settings))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        private static XmlSerializerNamespaces EmptyNamespaces()
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            return namespaces;
        }
    }
}
