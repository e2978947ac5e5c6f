// Stand-in: the update server that Ixtelin.UpdateClient's RzUpdate asks. It keeps the releases published
// to it per product and answers a check with the releases newer than the version the client has.
//   POST update/releases/{product}  {"version","description","releaseNotes","fileSize","url"}  publish
//   GET  update/check?product=P&version=V                                                      newer releases, newest first
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Ixtelin.Stubs.Servers
{
    public class UpdateArea : IStubArea
    {
        public class Release
        {
            public string version { get; set; }
            public string description { get; set; }
            public string releaseNotes { get; set; }
            public ulong fileSize { get; set; }
            public string url { get; set; }
        }

        private readonly Dictionary<string, List<Release>> releases = new Dictionary<string, List<Release>>(StringComparer.OrdinalIgnoreCase);

        public void Publish(string product, Release release)
        {
            lock (releases)
            {
                if (!releases.ContainsKey(product))
                    releases[product] = new List<Release>();
                releases[product].RemoveAll(r => r.version == release.version);
                releases[product].Add(release);
            }
        }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/update/releases/", StringComparison.OrdinalIgnoreCase) && context.Request.HttpMethod == "POST")
            {
                string product = Uri.UnescapeDataString(path.Substring("/update/releases/".Length));
                var release = JsonConvert.DeserializeObject<Release>(StubServer.ReadBody(context));
                Version v;
                if (release == null || !Version.TryParse(release.version, out v))
                {
                    StubServer.Write(context, 400, "text/plain", "a release needs a version");
                    return true;
                }
                Publish(product, release);
                StubServer.Write(context, 201, "application/json", JsonConvert.SerializeObject(release));
                return true;
            }
            if (path.Equals("/update/check", StringComparison.OrdinalIgnoreCase))
            {
                string product = context.Request.QueryString["product"] ?? "";
                Version installed;
                if (!Version.TryParse(context.Request.QueryString["version"] ?? "", out installed))
                {
                    StubServer.Write(context, 400, "text/plain", "version is missing or wrong");
                    return true;
                }
                List<Release> newer;
                lock (releases)
                {
                    List<Release> list;
                    newer = releases.TryGetValue(product, out list)
                        ? list.Where(r => new Version(r.version) > installed).OrderByDescending(r => new Version(r.version)).ToList()
                        : new List<Release>();
                }
                StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(newer));
                return true;
            }
            return false;
        }
    }
}
