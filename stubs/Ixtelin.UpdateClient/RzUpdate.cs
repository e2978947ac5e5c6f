// Stand-in for the maker's update client (Ixtelin.UpdateClient): keeps the products registered for updates with their
// installed versions, asks the update server (stubs/Servers UpdateArea) for newer releases, and downloads and starts
// the packages of a list. The server address is ServerAddress: the app setting "IxtelinUpdateServer", else the
// stand-in server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Ixtelin.UpdateClient
{
    public enum UpdateCheckStatus
    {
        RZ_UPDATE_IS_AVAILABLE,
        RZ_UPDATE_NOT_AVAILABLE,
        RZ_UPDATE_NO_PRODUCT_REGISTERED,
        RZ_UPDATE_CHECK_FAILED
    }

    public enum UpdateResultStatus
    {
        RZ_UPDATE_RESULT_SUCCESS,
        RZ_UPDATE_RESULT_NOTHING_TO_UPDATE,
        RZ_UPDATE_RESULT_DOWNLOAD_FAILED,
        RZ_UPDATE_RESULT_INSTALL_FAILED
    }

    /// <summary>One release newer than the installed one.</summary>
    public class RzUpdateItem
    {
        public string productName;
        public string newVersion;
        public string description;
        public string releaseNotes;
        public ulong fileSize;
        public string url;
    }

    public class RzUpdateList : List<RzUpdateItem>
    {
    }

    public class RzUpdate
    {
        private readonly Dictionary<string, string> products = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Base address of the update server.</summary>
        public string ServerAddress { get; set; }

        /// <summary>Folder the packages are downloaded to.</summary>
        public string DownloadDirectory { get; set; }

        public RzUpdate()
        {
            ServerAddress = ConfigurationManager.AppSettings["IxtelinUpdateServer"] ?? "http://127.0.0.1:18080/";
            DownloadDirectory = Path.Combine(Path.GetTempPath(), "IxtelinUpdate");
        }

        public void UnregisterAllUpdates()
        {
            lock (products) products.Clear();
        }

        public void RegisterForProductUpdates(string productName)
        {
            lock (products)
                if (!products.ContainsKey(productName))
                    products[productName] = null;
        }

        public void AddInstalledModuleVersion(string productName, string version)
        {
            lock (products) products[productName] = version;
        }

        /// <summary>Fills the list with the releases newer than the installed versions, newest first per product.</summary>
        public UpdateCheckStatus CheckForUpdates(ref RzUpdateList updateList)
        {
            if (updateList == null)
                updateList = new RzUpdateList();
            KeyValuePair<string, string>[] registered;
            lock (products) registered = products.ToArray();
            if (registered.Length == 0)
                return UpdateCheckStatus.RZ_UPDATE_NO_PRODUCT_REGISTERED;
            try
            {
                using (var client = new WebClient())
                {
                    foreach (var product in registered)
                    {
                        string url = ServerAddress.TrimEnd('/') + "/update/check?product=" + Uri.EscapeDataString(product.Key)
                            + "&version=" + Uri.EscapeDataString(product.Value ?? "0.0");
                        var releases = JsonConvert.DeserializeObject<List<Release>>(client.DownloadString(url)) ?? new List<Release>();
                        updateList.AddRange(releases.Select(r => new RzUpdateItem
                        {
                            productName = product.Key,
                            newVersion = r.version,
                            description = r.description,
                            releaseNotes = r.releaseNotes,
                            fileSize = r.fileSize,
                            url = r.url
                        }));
                    }
                }
            }
            catch (Exception e) when (e is WebException || e is JsonException)
            {
                return UpdateCheckStatus.RZ_UPDATE_CHECK_FAILED;
            }
            return updateList.Count > 0 ? UpdateCheckStatus.RZ_UPDATE_IS_AVAILABLE : UpdateCheckStatus.RZ_UPDATE_NOT_AVAILABLE;
        }

        /// <summary>Downloads the newest package of each product in the list and starts it.</summary>
        public UpdateResultStatus PerformUpdates(RzUpdateList updateList)
        {
            if (updateList == null || updateList.Count == 0)
                return UpdateResultStatus.RZ_UPDATE_RESULT_NOTHING_TO_UPDATE;
            Directory.CreateDirectory(DownloadDirectory);
            foreach (RzUpdateItem item in updateList.GroupBy(i => i.productName).Select(g => g.First()))
            {
                if (string.IsNullOrEmpty(item.url))
                    return UpdateResultStatus.RZ_UPDATE_RESULT_DOWNLOAD_FAILED;
                string file = Path.Combine(DownloadDirectory, Path.GetFileName(new Uri(item.url).LocalPath));
                try
                {
                    using (var client = new WebClient())
                        client.DownloadFile(item.url, file);
                }
                catch (WebException)
                {
                    return UpdateResultStatus.RZ_UPDATE_RESULT_DOWNLOAD_FAILED;
                }
                if (item.fileSize != 0 && (ulong)new FileInfo(file).Length != item.fileSize)
                    return UpdateResultStatus.RZ_UPDATE_RESULT_DOWNLOAD_FAILED;
                try
                {
                    Process.Start(file);
                }
                catch (Exception)
                {
                    return UpdateResultStatus.RZ_UPDATE_RESULT_INSTALL_FAILED;
                }
            }
            return UpdateResultStatus.RZ_UPDATE_RESULT_SUCCESS;
        }

        private class Release
        {
            public string version { get; set; }
            public string description { get; set; }
            public string releaseNotes { get; set; }
            public ulong fileSize { get; set; }
            public string url { get; set; }
        }
    }
}
