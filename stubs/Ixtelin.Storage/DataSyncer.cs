// Stand-in for the maker's setting-file cloud sync (Ixtelin.Storage): syncs a project folder of the signed-in user's
// local setting files with the copies on the sign-in server stand-in. It remembers the content hash of each file at
// the last sync, so a side that changed since wins; when both changed, DataSyncConflict decides.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Storage
{
    public enum DataSyncStatus
    {
        Success,
        /// <summary>At least one file changed on both sides and was left as it is.</summary>
        Conflict,
        NotLoggedIn,
        NetworkError
    }

    public enum DataSyncAction
    {
        /// <summary>Leave both copies as they are.</summary>
        None,
        UseLocal,
        UseCloud
    }

    public delegate DataSyncAction DataSyncConflictEventHandler(DataSyncer syncRequest);

    public class DataSyncer
    {
        private const string StateFile = ".sync.json";

        /// <summary>Asked for each file that changed on both sides; no handler leaves the file as it is.</summary>
        public event DataSyncConflictEventHandler DataSyncConflict;

        /// <summary>Name of the file in conflict while DataSyncConflict runs.</summary>
        public string ConflictFileName { get; private set; }

        public DataSyncStatus CloudSync(string projectFolder)
        {
            string token = MainStorage.Token();
            if (token == null)
                return DataSyncStatus.NotLoggedIn;
            string folder = MainStorage.LocalFolder(projectFolder, false);
            string remoteFolder = "storage/settings/" + Uri.EscapeDataString((projectFolder ?? string.Empty).Replace('\\', '/'));

            MainStorage.Answer list = MainStorage.Call(HttpMethod.Get, remoteFolder + "?list=1", null, token);
            if (list.Status == LoginStatus.NetworkError)
                return DataSyncStatus.NetworkError;
            if (list.Status != LoginStatus.Successful || list.Body == null)
                return DataSyncStatus.NotLoggedIn;
            var remote = JArray.Parse(System.Text.Encoding.UTF8.GetString(list.Body))
                .ToDictionary(t => (string)t["name"], t => (string)t["hash"], StringComparer.OrdinalIgnoreCase);

            Directory.CreateDirectory(folder);
            string statePath = Path.Combine(folder, StateFile);
            var state = File.Exists(statePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(statePath))
                : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var local = Directory.GetFiles(folder).Where(f => Path.GetFileName(f) != StateFile)
                .ToDictionary(f => Path.GetFileName(f), f => Hash(File.ReadAllBytes(f)), StringComparer.OrdinalIgnoreCase);

            DataSyncStatus status = DataSyncStatus.Success;
            foreach (string name in local.Keys.Union(remote.Keys, StringComparer.OrdinalIgnoreCase).ToList())
            {
                string localHash, remoteHash, lastHash;
                local.TryGetValue(name, out localHash);
                remote.TryGetValue(name, out remoteHash);
                state.TryGetValue(name, out lastHash);
                DataSyncAction action;
                if (localHash == remoteHash)
                    action = DataSyncAction.None;
                else if (remoteHash == null || remoteHash == lastHash)
                    action = DataSyncAction.UseLocal;
                else if (localHash == null || localHash == lastHash)
                    action = DataSyncAction.UseCloud;
                else
                {
                    ConflictFileName = name;
                    action = DataSyncConflict != null ? DataSyncConflict(this) : DataSyncAction.None;
                    ConflictFileName = null;
                    if (action == DataSyncAction.None)
                    {
                        status = DataSyncStatus.Conflict;
                        continue;
                    }
                }

                string route = remoteFolder + "/" + Uri.EscapeDataString(name);
                if (action == DataSyncAction.UseLocal)
                {
                    if (MainStorage.CallBytes(HttpMethod.Put, route, File.ReadAllBytes(Path.Combine(folder, name))) == null)
                        return DataSyncStatus.NetworkError;
                    state[name] = localHash;
                }
                else if (action == DataSyncAction.UseCloud)
                {
                    byte[] content = MainStorage.CallBytes(HttpMethod.Get, route, null);
                    if (content == null)
                        return DataSyncStatus.NetworkError;
                    File.WriteAllBytes(Path.Combine(folder, name), content);
                    state[name] = remoteHash;
                }
                else
                {
                    state[name] = localHash;
                }
            }
            File.WriteAllText(statePath, JsonConvert.SerializeObject(state));
            return status;
        }

        private static string Hash(byte[] data)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }
    }
}
