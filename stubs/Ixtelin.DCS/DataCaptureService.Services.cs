// Stand-in for the maker's data capture library (Ixtelin.DCS), the part the services call: it writes usage records
// to Avro container files (with the caller's metadata and the user id), reads them back for merging, and uploads a
// file to the telemetry sink: an access token from {Host}{OAuthUrl} for the signed-in user, an upload address from
// {Host}{S3ApiUrl}, then a PUT of the file there (stubs/Servers TelemetryArea plays that sink).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Avro;
using Avro.File;
using Avro.Generic;
using Avro.Specific;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.DCS
{
    /// <summary>Where the telemetry sink is and how this client signs in to it.</summary>
    public class AppConfig
    {
        public string Host { get; set; }
        public string S3ApiUrl { get; set; }
        public string ClientSerect { get; set; }
        public string ClientId { get; set; }
        public string OAuthUrl { get; set; }
        public string Port { get; set; }
    }

    public partial class DataCaptureService
    {
        /// <summary>Metadata key of the user the records belong to.</summary>
        public const string UidMetaKey = "ixtelin.uid";

        private static readonly object writeLock = new object();
        private static Task lastWrite = Task.CompletedTask;
        private readonly AppConfig config;
        private readonly string uid;
        private readonly string token;

        public DataCaptureService(AppConfig config, string uid, string token)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.uid = uid;
            this.token = token;
        }

        /// <summary>Writes the records (specific or generic, all of one schema) to an Avro file at the path, replacing it;
        /// the records are taken when called and files are written in call order, so the latest call's records stay.</summary>
        public Task SerializeAvroDataToFileAync<T>(IEnumerable<T> data, Dictionary<string, string> metas, string path)
        {
            List<T> records = data == null ? new List<T>() : data.ToList();
            lock (writeLock)
                return lastWrite = lastWrite.ContinueWith(previous => WriteAvroFile(records, metas, path), TaskScheduler.Default);
        }

        private void WriteAvroFile<T>(List<T> records, Dictionary<string, string> metas, string path)
        {
            if (records.Count == 0)
                return;
            Schema schema = SchemaOf(records[0]);
            DatumWriter<T> datumWriter = records[0] is ISpecificRecord
                ? (DatumWriter<T>)new SpecificDatumWriter<T>(schema)
                : new GenericDatumWriter<T>(schema);
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            string temp = path + ".tmp";
            using (IFileWriter<T> writer = DataFileWriter<T>.OpenWriter(datumWriter, temp))
            {
                if (metas != null)
                    foreach (var meta in metas.Where(m => !m.Key.StartsWith("avro.", StringComparison.Ordinal)))
                        writer.SetMeta(meta.Key, meta.Value ?? string.Empty);
                if (metas == null || !metas.ContainsKey(UidMetaKey))
                    writer.SetMeta(UidMetaKey, uid ?? string.Empty);
                foreach (T record in records)
                    writer.Append(record);
            }
            if (File.Exists(path))
                File.Delete(path);
            File.Move(temp, path);
        }

        /// <summary>The records of an Avro file, read with the schema written in it; null when the file can't be read.</summary>
        public Task<List<GenericRecord>> DeserializeAvroDataFromFile(string path)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (IFileReader<GenericRecord> reader = DataFileReader<GenericRecord>.OpenReader(path))
                        return reader.NextEntries.ToList();
                }
                catch (Exception e) when (e is AvroException || e is IOException)
                {
                    return null;
                }
            });
        }

        /// <summary>The caller's metadata of an Avro file (the file's own "avro." keys left out).</summary>
        public Task<Dictionary<string, string>> GetMetas(string path)
        {
            return Task.Run(() =>
            {
                using (IFileReader<GenericRecord> reader = DataFileReader<GenericRecord>.OpenReader(path))
                    return reader.GetMetaKeys().Where(k => !k.StartsWith("avro.", StringComparison.Ordinal))
                        .ToDictionary(k => k, k => reader.GetMetaString(k));
            });
        }

        /// <summary>Uploads the file to the telemetry sink; throws when the sink refuses it.</summary>
        public async Task UploadAvroDataAsync(string path)
        {
            byte[] content = File.ReadAllBytes(path);
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
            {
                JObject auth = await PostJsonAsync(client, config.OAuthUrl, new JObject
                {
                    ["client_id"] = config.ClientId,
                    ["client_secret"] = config.ClientSerect,
                    ["uid"] = uid,
                    ["token"] = token
                }, null).ConfigureAwait(false);
                string accessToken = (string)auth["access_token"];
                JObject upload = await PostJsonAsync(client, config.S3ApiUrl, new JObject
                {
                    ["file_name"] = Path.GetFileName(path.Replace('\\', '/')),
                    ["size"] = content.Length
                }, accessToken).ConfigureAwait(false);
                using (var request = new HttpRequestMessage(HttpMethod.Put, (string)upload["upload_uri"]))
                {
                    request.Content = new ByteArrayContent(content);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "avro/binary");
                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                        response.EnsureSuccessStatusCode();
                }
            }
        }

        private async Task<JObject> PostJsonAsync(HttpClient client, string route, JObject body, string accessToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, Address(route)))
            {
                if (accessToken != null)
                    request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + accessToken);
                request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        throw new HttpRequestException(string.Format("{0} answered {1}: {2}", route, (int)response.StatusCode, text));
                    return JObject.Parse(text);
                }
            }
        }

        private Uri Address(string route)
        {
            var builder = new UriBuilder(config.Host.TrimEnd('/') + "/" + (route ?? string.Empty).TrimStart('/'));
            int port;
            if (int.TryParse(config.Port, out port))
                builder.Port = port;
            return builder.Uri;
        }

        private static Schema SchemaOf(object record)
        {
            var specific = record as ISpecificRecord;
            if (specific != null)
                return specific.Schema;
            var generic = record as GenericRecord;
            if (generic != null)
                return generic.Schema;
            throw new ArgumentException("Not an Avro record: " + record.GetType().FullName);
        }
    }
}
