// Stand-in: the maker's VR store that Ixtelin.VR's VRClient calls, under /vr/<version>/. It keeps a catalogue of
// products, devices and device types, regions and exchange rates, each user's devices, device feedback, reviews and
// their comments, and serves product packages and covers with byte ranges (206 + Content-Range; 416 past the end).
// Products are filtered by key, group, category, device, genre and platform and sorted by the order asked for.
// Run on its own, it is seeded from Data/vr/catalogue.json (Seed); tests add what they need.
//   GET  time | products/<id> | products?offset&count&key&group&categories&devices&order&platforms&genres
//   GET  products/suggestions?count&key | regions | rates | devicetypes | devices?types&offset&count&key
//   GET  devices/suggestions?types&count&key | user/devices | reviews/<id>/comments?offset&count
//   POST user/devices {ID} | DELETE user/devices?id | devices/feedback {Name,Type,Comment} | reviews/<id>/comments {Content} | reviews/<id>/report {Report} | reviews/<id>/approval {Approval}
//   GET  /vr/packages/<name>  (Range: bytes=a-b / bytes=a-)
// The user calls need the bearer token of a user the sign-in stand-in (SignInArea) knows.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers
{
    public partial class VRArea : IStubArea
    {
        private readonly object sync = new object();
        private readonly List<JObject> products = new List<JObject>();
        private readonly Dictionary<string, byte[]> packages = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly List<JObject> deviceTypes = new List<JObject>();
        private readonly List<JObject> devices = new List<JObject>();
        private readonly List<JObject> regions = new List<JObject>();
        private readonly List<JObject> rates = new List<JObject>();
        private readonly Dictionary<string, List<int>> userDevices = new Dictionary<string, List<int>>();
        private readonly List<JObject> feedback = new List<JObject>();
        private readonly List<JObject> reviews = new List<JObject>();
        private readonly Dictionary<int, List<JObject>> comments = new Dictionary<int, List<JObject>>();
        private readonly List<string> ranges = new List<string>();

        /// <summary>Package bytes sent per second (0: no limit), so a download can be stopped half-way.</summary>
        public int PackageBytesPerSecond { get; set; }

        /// <summary>The Range headers of the package requests, in order.</summary>
        public IList<string> PackageRanges { get { lock (sync) return ranges.ToList(); } }

        public IList<JObject> Feedback { get { lock (sync) return feedback.ToList(); } }

        public VRArea()
        {
            deviceTypes.Add(new JObject { ["ID"] = 1, ["Name"] = "Head-mounted display", ["Languages"] = new JObject { ["en"] = "Head-mounted display" } });
            deviceTypes.Add(new JObject { ["ID"] = 2, ["Name"] = "Controller", ["Languages"] = new JObject { ["en"] = "Controller" } });
            AddDevice(1, 1, "Headset One", "http://127.0.0.1/devices/1");
            AddDevice(2, 1, "Headset Two", "http://127.0.0.1/devices/2");
            AddDevice(3, 2, "Motion Controller", "http://127.0.0.1/devices/3");
            regions.Add(new JObject { ["Name"] = "US", ["Status"] = "Normal", ["SupportedCountries"] = new JArray("US", "CA") });
            regions.Add(new JObject { ["Name"] = "DE", ["Status"] = "Normal", ["SupportedCountries"] = new JArray("DE", "AT", "CH") });
            regions.Add(new JObject { ["Name"] = "CN", ["Status"] = "Disable", ["SupportedCountries"] = new JArray("CN") });
            // each currency is a base, with what one unit of it is worth in the others
            var perDollar = new Dictionary<string, double> { ["USD"] = 1.0, ["EUR"] = 0.9, ["GBP"] = 0.8 };
            foreach (var from in perDollar)
                rates.Add(new JObject
                {
                    ["Currency"] = from.Key,
                    ["Exchanges"] = new JArray(perDollar.Select(to => new JObject { ["Currency"] = to.Key, ["Rate"] = Math.Round(to.Value / from.Value, 4) }))
                });
        }

        /// <summary>
        /// Fills the catalogue, packages and reviews from Data/vr/catalogue.json (as the program meets the server run on
        /// its own): package names given by "vr/packages/..." become this server's URLs; a package given as an object is
        /// zipped from its file texts (a name ending in / is a folder, listed before its files), one given as a string is base64.
        /// </summary>
        public void Seed(StubServer server)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "vr", "catalogue.json");
            JObject data = JObject.Parse(File.ReadAllText(path).Replace("\"vr/packages/", "\"" + server.BaseAddress + "vr/packages/"));
            foreach (var package in (JObject)data["Packages"])
                SetPackage(package.Key, package.Value.Type == JTokenType.String ? Convert.FromBase64String((string)package.Value) : Zip((JObject)package.Value));
            foreach (JObject product in data["Products"])
                SetProduct(product);
            foreach (JObject review in data["Reviews"])
                AddReview((int)review["ID"], review["Comments"].Count(), review["Comments"].Values<string>().ToArray());
        }

        private static byte[] Zip(JObject files)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                    foreach (var file in files)
                    {
                        var entry = zip.CreateEntry(file.Key);
                        if (!file.Key.EndsWith("/"))
                            using (var writer = new StreamWriter(entry.Open()))
                                writer.Write((string)file.Value);
                    }
                return memory.ToArray();
            }
        }

        public void AddDevice(int id, int typeId, string name, string infoUrl)
        {
            lock (sync) devices.Add(new JObject { ["ID"] = id, ["TypeID"] = typeId, ["Name"] = name, ["InfoUrl"] = infoUrl });
        }

        /// <summary>Adds or replaces a product (by ID) of the catalogue.</summary>
        public void SetProduct(JObject product)
        {
            lock (sync)
            {
                products.RemoveAll(p => (int)p["ID"] == (int)product["ID"]);
                products.Add(product);
            }
        }

        /// <summary>Stores a package or cover; it is served at PackageUrl(server, name).</summary>
        public void SetPackage(string name, byte[] content)
        {
            lock (sync) packages[name] = content;
        }

        public static string PackageUrl(StubServer server, string name)
        {
            return server.BaseAddress + "vr/packages/" + Uri.EscapeDataString(name);
        }

        public void AddReview(int id, int commentsCount, params string[] commentTexts)
        {
            lock (sync)
            {
                reviews.Add(new JObject { ["ID"] = id, ["CommentsCount"] = commentsCount, ["Approvals"] = new JObject(), ["Reports"] = new JObject() });
                comments[id] = commentTexts.Select((t, i) => new JObject
                {
                    ["ID"] = id * 1000 + i + 1, ["Content"] = t,
                    ["User"] = new JObject { ["Account"] = "user" + i + "@example.com", ["NickName"] = "user" + i }
                }).ToList();
            }
        }

        /// <summary>The approval each user gave a review (user id to Approve/Disapprove).</summary>
        public IDictionary<string, string> Approvals(int reviewId)
        {
            lock (sync) return Review(reviewId)["Approvals"].ToObject<Dictionary<string, string>>();
        }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/vr/packages/", StringComparison.OrdinalIgnoreCase))
            {
                ServePackage(context, Uri.UnescapeDataString(path.Substring("/vr/packages/".Length)));
                return true;
            }
            if (!path.StartsWith("/vr/", StringComparison.OrdinalIgnoreCase))
                return false;
            string[] parts = path.Substring("/vr/".Length).Trim('/').Split('/');
            string route = string.Join("/", parts.Skip(1));
            string method = context.Request.HttpMethod;
            var query = context.Request.QueryString;
            lock (sync)
            {
                if (route == "time") Json(context, new JObject { ["Now"] = DateTime.UtcNow });
                else if (route == "products" && method == "GET") Json(context, QueryProducts(query));
                else if (route == "products/suggestions") Json(context, Suggest(products, query));
                else if (parts.Length == 3 && parts[1] == "products") Product(context, parts[2]);
                else if (route == "regions") Json(context, new JArray(regions));
                else if (route == "rates") Json(context, new JArray(rates));
                else if (route == "devicetypes") Json(context, new JObject { ["DeviceTypes"] = new JArray(deviceTypes) });
                else if (route == "devices" && method == "GET") Json(context, DevicePage(Devices(query["types"]), query));
                else if (route == "devices/suggestions") Json(context, Suggest(Devices(query["types"]), query));
                else if (route == "devices/feedback" && method == "POST") PostFeedback(context, server);
                else if (route == "user/devices") UserDevices(context, server, method);
                else if (parts.Length == 4 && parts[1] == "reviews") ReviewAction(context, server, parts[2], parts[3], method);
                else Error(context, 404, "NotFound");
            }
            return true;
        }

        private JObject QueryProducts(global::System.Collections.Specialized.NameValueCollection query)
        {
            IEnumerable<JObject> found = products;
            string key = query["key"];
            if (!string.IsNullOrEmpty(key))
                found = found.Where(p => ((string)p["Name"] ?? "").IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0);
            string group = query["group"];
            if (!string.IsNullOrEmpty(group) && group != "None")
                found = found.Where(p => p["Groups"] != null && p["Groups"].Values<string>().Contains(group));
            // categories "All" and genres "None" ask for every one; a product that lists no category or platform is shown
            // for all of them, while a genre filter shows only the products that list one of the chosen genres
            found = Filter(found, "Categories", Split(query["categories"]).Where(c => c != "All").ToList());
            found = Filter(found, "Genres", Split(query["genres"]).Where(g => g != "None").ToList(), false);
            found = Filter(found, "Platforms", Split(query["platforms"]));
            // devices: "type:id,id;type:id" - a product must support one of the chosen devices of each type
            foreach (string typeGroup in Split(query["devices"], ';'))
            {
                var ids = Split(typeGroup.Substring(typeGroup.IndexOf(':') + 1)).Select(int.Parse).ToList();
                if (ids.Count > 0)
                    found = found.Where(p => p["Devices"] == null || p["Devices"].Values<int>().Any(ids.Contains));
            }
            var list = Sort(found, query["order"]).ToList();
            return Page("Products", list, query);
        }

        private static IEnumerable<JObject> Filter(IEnumerable<JObject> found, string field, List<string> chosen, bool unlistedMatches = true)
        {
            if (chosen.Count == 0)
                return found;
            return found.Where(p => p[field] == null ? unlistedMatches : p[field].Any(c => chosen.Contains(CategoryName(c))));
        }

        /// <summary>SalesWeek: most sold in the week first; ReleaseDate: newest first; Name: A to Z; Rating: best average first.</summary>
        private static IEnumerable<JObject> Sort(IEnumerable<JObject> found, string order)
        {
            switch (order)
            {
                case "ReleaseDate": return found.OrderByDescending(p => (DateTime?)p["ReleaseDate"] ?? DateTime.MinValue);
                case "Name": return found.OrderBy(p => (string)p["Name"], StringComparer.OrdinalIgnoreCase);
                case "Rating": return found.OrderByDescending(Rating);
                default: return found.OrderByDescending(p => (int?)p["Sales"] ?? 0);
            }
        }

        private static double Rating(JObject product)
        {
            var ratings = (product["Ratings"] ?? new JArray()).ToList();
            int count = ratings.Sum(r => (int)r["Count"]);
            return count == 0 ? 0 : (double)ratings.Sum(r => (int)r["Count"] * (int)r["Score"]) / count;
        }

        private static string CategoryName(JToken category)
        {
            return category.Type == JTokenType.Integer ? category.ToString() : (string)category;
        }

        private void Product(HttpListenerContext context, string id)
        {
            JObject product = products.FirstOrDefault(p => ((string)p["ID"]) == id);
            if (product == null)
                Error(context, 404, "ProductNotFound");
            else
                Json(context, product);
        }

        private List<JObject> Devices(string types)
        {
            var typeIds = Split(types).Select(int.Parse).ToList();
            return devices.Where(d => typeIds.Count == 0 || typeIds.Contains((int)d["TypeID"])).ToList();
        }

        private static JObject DevicePage(List<JObject> list, global::System.Collections.Specialized.NameValueCollection query)
        {
            string key = query["key"];
            if (!string.IsNullOrEmpty(key))
                list = list.Where(d => ((string)d["Name"]).IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            return Page("Devices", list, query);
        }

        private static JObject Page(string name, List<JObject> list, global::System.Collections.Specialized.NameValueCollection query)
        {
            int offset = Math.Max(0, Int(query["offset"], 0));
            int count = Math.Max(0, Int(query["count"], list.Count));
            return new JObject { [name] = new JArray(list.Skip(offset).Take(count)), ["Total"] = list.Count };
        }

        private static JArray Suggest(IEnumerable<JObject> items, global::System.Collections.Specialized.NameValueCollection query)
        {
            string key = query["key"] ?? "";
            return new JArray(items.Select(p => (string)p["Name"]).Where(n => n != null && n.StartsWith(key, StringComparison.OrdinalIgnoreCase))
                .OrderBy(n => n).Take(Math.Max(0, Int(query["count"], 10))));
        }

        private void UserDevices(HttpListenerContext context, StubServer server, string method)
        {
            string user = User(context, server);
            if (user == null)
                return;
            List<int> owned;
            if (!userDevices.TryGetValue(user, out owned))
                userDevices[user] = owned = new List<int>();
            if (method == "POST")
            {
                int id = (int?)Body(context)["ID"] ?? 0;
                if (!devices.Any(d => (int)d["ID"] == id))
                {
                    Error(context, 404, "DeviceNotFound");
                    return;
                }
                if (!owned.Contains(id))
                    owned.Add(id);
                Json(context, new JObject { ["ID"] = id });
                return;
            }
            if (method == "DELETE")
            {
                int id = Int(context.Request.QueryString["id"], 0);
                owned.Remove(id);
                Json(context, new JObject { ["ID"] = id });
                return;
            }
            Json(context, DevicePage(devices.Where(d => owned.Contains((int)d["ID"])).ToList(), context.Request.QueryString));
        }

        private void PostFeedback(HttpListenerContext context, StubServer server)
        {
            string user = User(context, server);
            if (user == null)
                return;
            JObject body = Body(context);
            string name = (string)body["Name"];
            string comment = (string)body["Comment"] ?? "";
            if (string.IsNullOrWhiteSpace(name) || name.Length > 150 || comment.Length > 512)
            {
                Error(context, 400, "InvalidFeedback");
                return;
            }
            body["User"] = user;
            feedback.Add(body);
            StubServer.Write(context, 201, "application/json", "{}");
        }

        private void ReviewAction(HttpListenerContext context, StubServer server, string id, string action, string method)
        {
            JObject review = Review(Int(id, -1));
            if (review == null)
            {
                Error(context, 404, "ReviewNotFound");
                return;
            }
            if (action == "comments" && method == "GET")
            {
                Json(context, Page("Comments", comments[(int)review["ID"]], context.Request.QueryString));
                return;
            }
            string user = User(context, server);
            if (user == null)
                return;
            JObject body = Body(context);
            if (action == "report" && method == "POST")
                Set((JObject)review["Reports"], user, (string)body["Report"], "None");
            else if (action == "approval" && method == "POST")
                Set((JObject)review["Approvals"], user, (string)body["Approval"], "None");
            else if (action == "comments" && method == "POST" && !string.IsNullOrWhiteSpace((string)body["Content"]))
                AddComment(review, user, context.Request.Headers["X-Account"], (string)body["Content"]);
            else
            {
                Error(context, 404, "NotFound");
                return;
            }
            Json(context, new JObject { ["ID"] = review["ID"] });
        }

        private void AddComment(JObject review, string user, string account, string content)
        {
            var list = comments[(int)review["ID"]];
            list.Add(new JObject
            {
                ["ID"] = (int)review["ID"] * 1000 + list.Count + 1, ["Content"] = content,
                ["User"] = new JObject { ["Account"] = account ?? user }
            });
            review["CommentsCount"] = list.Count;
        }

        private static void Set(JObject states, string user, string value, string none)
        {
            if (value == null || value == none)
                states.Remove(user);
            else
                states[user] = value;
        }

        private JObject Review(int id)
        {
            return reviews.FirstOrDefault(r => (int)r["ID"] == id);
        }

        /// <summary>The user id of a call whose token the sign-in stand-in knows; else answers 401 and gives null.</summary>
        private static string User(HttpListenerContext context, StubServer server)
        {
            string header = context.Request.Headers["Authorization"] ?? "";
            string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
            string user = context.Request.Headers["X-User-ID"];
            if (string.IsNullOrEmpty(user) || !server.Area<SignInArea>().IsValidToken(token))
            {
                Error(context, 401, "Unauthorized");
                return null;
            }
            return user;
        }

        private static List<string> Split(string list, char separator = ',')
        {
            return (list ?? "").Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        }

        private static int Int(string text, int fallBack)
        {
            int value;
            return int.TryParse(text, out value) ? value : fallBack;
        }

        private static JObject Body(HttpListenerContext context)
        {
            string text = StubServer.ReadBody(context);
            try { return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text); }
            catch (JsonException) { return new JObject(); }
        }

        private static void Json(HttpListenerContext context, JToken body)
        {
            StubServer.Write(context, 200, "application/json", body.ToString(Formatting.None));
        }

        private static void Error(HttpListenerContext context, int status, string error)
        {
            StubServer.Write(context, status, "application/json", new JObject { ["error"] = error }.ToString(Formatting.None));
        }
    }
}
