// Stand-in: the client-manager server that 008's ClientManagerRemoteService asks for the game-platform clients it can
// detect, download and install. Every request is {base}?r=ClientManage_{apiVersion}/{action}&version={clientVersion}:
//   getDistributorList                                    {"Code":1,"Platform":[client types]}
//   getDistributorClientList&location=L&platform=P        {"Code":1,"Items":[the client P, the entry for L first]}
//   getKelSettings&type=T                                 {"Code":1,"CustomUI":...,"CustomUIVersion":...}
// and the installers at {base}clientmanager/installers/{file}. Answers are computed from Data/clientmanager/clients.json
// and the installer files it names: their size and MD5 are worked out from the files themselves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers
{
    public class ClientManagerArea : IStubArea
    {
        public const string Controller = "ClientManage_";

        // the server's result codes
        public const int Success = 1, Failed = -1, ParamError = -2;

        private readonly object sync = new object();
        private JObject data;
        private string folder;

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/clientmanager/installers/", StringComparison.OrdinalIgnoreCase))
            {
                string file = Path.Combine(Folder(), "installers", Path.GetFileName(Uri.UnescapeDataString(path)));
                if (File.Exists(file))
                    StubServer.Write(context, 200, "application/octet-stream", File.ReadAllBytes(file));
                else
                    StubServer.Write(context, 404, "text/plain", "no installer " + path);
                return true;
            }
            string route = context.Request.QueryString["r"];
            if (route == null || !route.StartsWith(Controller, StringComparison.OrdinalIgnoreCase))
                return false;
            var query = context.Request.QueryString;
            string action = route.Substring(route.IndexOf('/') + 1);
            Version version;
            JObject answer;
            if (!Version.TryParse(query["version"] ?? "", out version))
                answer = Fail(ParamError);
            else
            {
                lock (sync)
                    answer = Answer(action, query["platform"], query["location"], query["type"], server.BaseAddress);
            }
            StubServer.Write(context, answer == null ? 404 : 200, "application/json", (answer ?? Fail(Failed)).ToString(Formatting.None));
            return true;
        }

        private JObject Answer(string action, string platform, string location, string type, string baseAddress)
        {
            IEnumerable<JObject> clients = Data()["Clients"].Children<JObject>();
            switch (action)
            {
                case "getDistributorList":
                    return new JObject { ["Code"] = Success, ["Platform"] = new JArray(clients.Select(c => (string)c["Distributor"]).Distinct()) };
                case "getDistributorClientList":
                    if (string.IsNullOrEmpty(platform) || location == null)
                        return Fail(ParamError);
                    List<JObject> found = clients.Where(c => string.Equals((string)c["Distributor"], platform, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (found.Count == 0)
                        return Fail(ParamError);
                    // an entry for the asked location comes before the one served everywhere (Location "")
                    List<JObject> items = found.Where(c => (string)c["Location"] == location)
                        .Concat(found.Where(c => string.IsNullOrEmpty((string)c["Location"]))).ToList();
                    return new JObject { ["Code"] = Success, ["Items"] = new JArray(items.Select(c => Client(c, baseAddress))) };
                case "getKelSettings":
                    var settings = Data()["Settings"]?[type ?? ""] as JObject;
                    if (settings == null)
                        return Fail(ParamError);
                    var answer = (JObject)settings.DeepClone();
                    answer["Code"] = Success;
                    return answer;
            }
            return null;
        }

        /// <summary>The client as the server sends it: its installer's address, size and MD5 worked out from the file.</summary>
        private JObject Client(JObject stored, string baseAddress)
        {
            var client = (JObject)stored.DeepClone();
            string installer = (string)client["Installer"];
            client.Remove("Installer");
            byte[] setup = File.ReadAllBytes(Path.Combine(Folder(), installer));
            client["DownUrl"] = baseAddress + "clientmanager/" + installer;
            client["Size"] = setup.Length >= 1 << 20 ? (setup.Length / 1048576.0).ToString("0.#") + "MB" : (setup.Length / 1024.0).ToString("0.#") + "KB";
            using (MD5 md5 = MD5.Create())
                client["MD5"] = string.Concat(md5.ComputeHash(setup).Select(b => b.ToString("x2")));
            return client;
        }

        private static JObject Fail(int code)
        {
            return new JObject { ["Code"] = code };
        }

        private JObject Data()
        {
            return data ?? (data = JObject.Parse(File.ReadAllText(Path.Combine(Folder(), "clients.json"))));
        }

        /// <summary>The folder of clients.json and the installers it names.</summary>
        private string Folder()
        {
            if (folder != null)
                return folder;
            foreach (string dir in new[] { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(typeof(ClientManagerArea).Assembly.Location) })
            {
                string path = Path.Combine(dir ?? "", "Data", "clientmanager");
                if (File.Exists(Path.Combine(path, "clients.json")))
                    return folder = path;
            }
            throw new FileNotFoundException("Data/clientmanager/clients.json not found");
        }
    }
}
