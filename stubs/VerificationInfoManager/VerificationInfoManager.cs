// Stand-in for the maker's local verification-data store (VerificationInfoManager): saves an object as XML with an
// HMAC over it keyed by the user name, and reads it back only when the file is whole and was saved for that user.
// It stores what the caller gives; it makes and accepts nothing else.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace VerificationInfoManager
{
    public class VerificationInfoManager<T> where T : class
    {
        private readonly byte[] key;

        public VerificationInfoManager(string userName)
        {
            using (var sha = SHA256.Create())
                key = sha.ComputeHash(Encoding.UTF8.GetBytes("verification:" + (userName ?? string.Empty)));
        }

        public bool SaveVerifyData(T data, string filePath)
        {
            try
            {
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    new XmlSerializer(typeof(T)).Serialize(memory, data);
                    body = memory.ToArray();
                }
                string folder = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.WriteAllText(filePath, Convert.ToBase64String(Sign(body)) + "\n" + Convert.ToBase64String(body));
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>The saved object, or null when the file is missing, damaged, changed or saved for another user.</summary>
        public T GetVerifyData(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                    return null;
                string[] parts = File.ReadAllText(filePath).Split('\n');
                if (parts.Length != 2)
                    return null;
                byte[] signature = Convert.FromBase64String(parts[0]);
                byte[] body = Convert.FromBase64String(parts[1]);
                byte[] expected = Sign(body);
                if (signature.Length != expected.Length)
                    return null;
                int difference = 0;
                for (int i = 0; i < expected.Length; i++)
                    difference |= signature[i] ^ expected[i];
                if (difference != 0)
                    return null;
                using (var memory = new MemoryStream(body))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(memory);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is FormatException || e is InvalidOperationException)
            {
                return null;
            }
        }

        private byte[] Sign(byte[] body)
        {
            using (var hmac = new HMACSHA256(key))
                return hmac.ComputeHash(body);
        }
    }
}
