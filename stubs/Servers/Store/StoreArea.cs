// Stand-in: the game store server that Ixtelin.GameStore's GameStoreClient calls. Every request is
// {base}?r=GameStore_{apiVersion}/{action}&version={clientVersion}; reads come as GET, changes as POST forms.
// Each answer is JSON: {"Code":1,"Message":...} (or a failure code) beside the data; a list adds "Total" and "Items".
// Answers are computed from the catalogue (Data/store/catalogue.json) and what users changed. Sign-in is plain
// (any account with a token); a coupon that must be bought answers unpaid; a client older than the catalogue's
// MinClientVersion is refused.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers.Store
{
    public partial class StoreArea : IStubArea
    {
        public const string Controller = "GameStore_";

        // the store's result codes
        public const int Success = 1, Failed = -1, ParameterError = -2, TooOften = -4, NotReviewAccount = 10000, ClientVersionIncompatible = 10003;

        private readonly object sync = new object();
        private readonly DateTime started = DateTime.UtcNow;
        private readonly Dictionary<string, StoreUser> users = new Dictionary<string, StoreUser>(StringComparer.OrdinalIgnoreCase);
        private readonly List<StoreComment> comments = new List<StoreComment>();
        private readonly List<StoreReport> reports = new List<StoreReport>();
        private readonly Dictionary<int, int> handedOutCodes = new Dictionary<int, int>();
        private StoreCatalogue catalogue;
        private int nextUserId = 1001;
        private int nextCommentId = 1;

        public StoreCatalogue Catalogue
        {
            get { lock (sync) return catalogue ?? (catalogue = StoreCatalogue.Load(StoreCatalogue.DefaultPath())); }
        }

        /// <summary>Price reports, cover feedback and sign-ins received, in order.</summary>
        public IList<StoreReport> Reports { get { lock (sync) return reports.ToList(); } }

        /// <summary>The account as the store keeps it (null until it logged in).</summary>
        public StoreUser FindUser(string account)
        {
            lock (sync)
            {
                StoreUser user;
                return account != null && users.TryGetValue(account, out user) ? user : null;
            }
        }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string route = context.Request.QueryString["r"];
            if (route == null || !route.StartsWith(Controller, StringComparison.OrdinalIgnoreCase))
                return false;
            var values = new NameValueCollection(context.Request.QueryString);
            if (context.Request.HttpMethod == "POST")
                values.Add(HttpUtility.ParseQueryString(StubServer.ReadBody(context)));
            var query = new Query(values, context.Request.Headers["Account"]);
            string action = route.Substring(route.IndexOf('/') + 1);
            JObject answer;
            lock (sync)
            {
                var unused = Catalogue;
                answer = Answer(action, query);
            }
            if (answer == null)
                StubServer.Write(context, 404, "application/json", Fail(Failed, "no action " + action).ToString(Formatting.None));
            else
                StubServer.Write(context, 200, "application/json", answer.ToString(Formatting.None));
            return true;
        }

        private JObject Answer(string action, Query q)
        {
            Version client, min;
            if (Version.TryParse(q["version"] ?? "", out client) && Version.TryParse(catalogue.MinClientVersion ?? "", out min) && client < min)
                return Fail(ClientVersionIncompatible, "client version " + client + " is no longer served");

            StoreUser user = FindUser(q.Account);
            switch (action)
            {
                case "getServerTime": return Ok(new JObject { ["ServerTime"] = Time(DateTime.UtcNow) });
                case "login": return Login(q);
                case "getExchangeRateList": return List(catalogue.ExchangeRateList);
                case "getSupportLocationList": return List(catalogue.SupportLocationList);
                case "getSupportLocationStatus": return Ok(new JObject { ["Status"] = 1 });
                case "getNewestVersion": return Ok((JObject)catalogue.NewestVersion.DeepClone());
                case "getInviteUrl": return Ok((JObject)catalogue.InviteUrl.DeepClone());
                case "getCortexDependency": return Ok((JObject)catalogue.CortexDependency.DeepClone());
                case "getDistributorClientList": return List(catalogue.DistributorClients.Select(DistributorClient));
                case "getCategory": return List(catalogue.Categories);
                case "getPromotionList": return List(catalogue.Promotions);
                case "getFeatureGameList": return List(catalogue.FeatureGames.Select(f => FeatureGame(f, user)));
                case "getItemNewCouponList":
                    return List(catalogue.ItemCoupons.Where(c => (int)c["ItemId"] == q.Int("itemId")).Select(c => Without(c, "ItemId")));
                case "getAllPromotionList": return AllPromotions(q, user);
                case "getSearchKeyList": return SearchKeys(catalogue.Items, q);
                case "getGameCategoryList": return CategoryGames(q, user);
                case "getAllGames": return Page(Sort(Filter(catalogue.Items, q, user), q, null), q, user);
                case "getItemInfoById": return WithItem(q, item => List(new[] { ItemJson(item, user) }));
                case "getGameExtensionInfo": return WithItem(q, item => Ok(ItemJson(item, user)));
                case "getGameDistributorPrice": return WithItem(q, item => List(item.Deals.Select(d => DealJson(item, d, user))));
                case "getBundleGameList": return WithItem(q, item => Bundle(item, user));
                case "getHumblebundleBundleDetails": return WithItem(q, HumbleBundle);
                case "getMetacritic":
                    return WithItem(q, item => item.Metacritic == null ? Fail(Failed, "no score for this game") : Ok((JObject)item.Metacritic.DeepClone()));
                case "getGameRating": return WithItem(q, item => List(Ratings(item.ItemId)));
                case "getReviewList": return ReviewList(q, user);
                case "getCommentById":
                    StoreComment found = comments.FirstOrDefault(c => c.CommentId == q.Int("commentId"));
                    return found == null ? Fail(ParameterError, "no such comment") : Ok(CommentJson(found, user));
            }

            if (user == null)
            {
                bool review = action == "createReview" || action == "createComment" || action == "makeUseful" || action == "flagInappropriate" || action == "getUserReview";
                return Fail(review ? NotReviewAccount : Failed, "account " + q.Account + " has not logged in to the store");
            }
            switch (action)
            {
                case "getUserSetting": return Ok(JObject.FromObject(user.Settings));
                case "setUserSetting": return SetSettings(q, user);
                case "getUserLastLocation": return Ok(new JObject { ["Location"] = user.Settings.Location });
                case "setUserLastLocation": return SetLocation(q["location"], user);
                case "setUserLastLanguage": return SetText(q["language"], v => user.Settings.Language = v);
                case "setUserLastCurrency": return SetText(q["currency"], v => user.Settings.Currency = v);
                case "updateNickName": return SetText(q["nickname"], v => user.NickName = v);
                case "setUserCortexSign": return Record(user, "sign", 0, q["time"], null);
                case "setCortexStreamingSign":
                    return Record(user, "streaming", q.Int("action"), q["serviceType"], string.Join("|", q["sessionId"], q["gameName"], q["externalDevice"], q["time"]));
                case "getRecommendList": return Page(Sort(Filter(Recommended(q, user), q, user), q, null), q, user);
                case "getRecommendedSearchKeyList": return SearchKeys(Recommended(q, user), q);
                case "recommendMarkItem": return MarkItem(q, user);
                case "getAllUserOwnedGames": return Page(catalogue.Items.Where(i => user.Owned.Contains(i.ItemId)), q, user);
                case "getWishList": return WishList(q, user);
                case "getWishlistSearchKeyList": return SearchKeys(catalogue.Items.Where(i => user.Wishlist.ContainsKey(i.ItemId)), q);
                case "getWishListStatus": return Ok(new JObject { ["Status"] = user.Wishlist.ContainsKey(q.Int("itemId")) ? 0 : 1 });
                case "addWishList": return WithItem(q, item => AddWish(user, item, null));
                case "deleteWishList": user.Wishlist.Remove(q.Int("itemId")); return Ok(new JObject());
                case "getWishlistShareInfo": return ShareInfo(user);
                case "importWishlist": return ImportWishlist(q, user);
                case "getImportWishlistStatus": return ImportStatus(q, user);
                case "getImportWishlistConnectStatus": return ImportConnectStatus(user);
                case "getImportWishlistResult": return ImportResult(q, user);
                case "disableImportWishlist":
                    return user.Imports.Remove(q["platform"] ?? "") ? Ok(new JObject()) : Fail(Failed, "no import from " + q["platform"]);
                case "setImportWishlistStatus": return SetImportType(q, user);
                case "getUserReview":
                    StoreComment own = comments.FirstOrDefault(c => c.Type == "Review" && c.ItemId == q.Int("itemId") && Same(c.Account, user.Account));
                    return own == null ? Ok(new JObject { ["CommentId"] = 0 }) : Ok(CommentJson(own, user));
                case "createReview": return CreateReview(q, user);
                case "createComment": return CreateComment(q, user);
                case "makeUseful": return MarkComment(q, user, true);
                case "flagInappropriate": return MarkComment(q, user, false);
                case "getCoupon": return ClaimCoupon(q, user);
                case "updatePrice": return ReportPrice(q, user);
                case "coverFeedBack": return WithItem(q, item => Record(user, "cover", item.ItemId, q["quality"], q["comment"]));
            }
            return null;
        }

        #region Account and settings

        private JObject Login(Query q)
        {
            string account = q["account"];
            if (string.IsNullOrEmpty(account))
                return Fail(ParameterError, "account missing");
            if (string.IsNullOrEmpty(q["token"]))
                return Fail(Failed, "token refused");
            StoreUser user = FindUser(account);
            if (user == null)
            {
                user = new StoreUser { Account = account, UserId = nextUserId++, Settings = catalogue.DefaultSettings.Copy() };
                users[account] = user;
            }
            if (!string.IsNullOrEmpty(q["nickname"]))
                user.NickName = q["nickname"];
            JObject answer = JObject.FromObject(user.Settings);
            answer["UserId"] = user.UserId;
            answer["ServerTime"] = Time(DateTime.UtcNow);
            answer["ExchangeRateList"] = catalogue.ExchangeRateList.DeepClone();
            answer["SupportLocationList"] = catalogue.SupportLocationList.DeepClone();
            return Ok(answer);
        }

        private JObject SetSettings(Query q, StoreUser user)
        {
            if (!IsServedLocation(q["location"]) || string.IsNullOrEmpty(q["language"]) || string.IsNullOrEmpty(q["currency"]))
                return Fail(ParameterError, "location, language and currency are needed");
            user.Settings = new StoreSettings
            {
                Location = q["location"], Language = q["language"], Currency = q["currency"], Notice = q.Int("notice"),
                Newsletter = q.Int("newsletter"), SyncCortexGames = q.Int("syncCortexGames"), WishlistPolicy = q.Int("wishlistPolicy")
            };
            return Ok(new JObject());
        }

        private JObject SetLocation(string location, StoreUser user)
        {
            if (!IsServedLocation(location))
                return Fail(ParameterError, "region " + location + " is not served");
            user.Settings.Location = location.ToLowerInvariant();
            return Ok(new JObject());
        }

        /// <summary>A region of the support list that is not closed (status 3).</summary>
        private bool IsServedLocation(string location)
        {
            return catalogue.SupportLocationList.Any(l => string.Equals((string)l["Location"], location, StringComparison.OrdinalIgnoreCase) && (int)l["Status"] != 3);
        }

        private static JObject SetText(string value, Action<string> set)
        {
            if (string.IsNullOrWhiteSpace(value))
                return Fail(ParameterError, "value missing");
            set(value);
            return Ok(new JObject());
        }

        private JObject Record(StoreUser user, string kind, int id, string value, string text)
        {
            reports.Add(new StoreReport { Account = user.Account, Kind = kind, Id = id, Value = value, Text = text, Time = DateTime.UtcNow });
            if (kind == "sign")
                user.Signs.Add(DateTime.UtcNow);
            return Ok(new JObject());
        }

        private JObject ReportPrice(Query q, StoreUser user)
        {
            int dealId = q.Int("dealId");
            double price;
            if (!catalogue.Items.Any(i => i.Deals.Any(d => d.GameId == dealId)) || !double.TryParse(q["price"], NumberStyles.Float, CultureInfo.InvariantCulture, out price) || price < 0)
                return Fail(ParameterError, "no such deal or no price");
            if (reports.Any(r => r.Kind == "price" && r.Id == dealId && Same(r.Account, user.Account) && DateTime.UtcNow - r.Time < TimeSpan.FromMinutes(10)))
                return Fail(TooOften, "this deal was reported a moment ago");
            return Record(user, "price", dealId, q["price"], q["url"]);
        }

        #endregion

        #region Helpers

        internal class Query
        {
            private readonly NameValueCollection values;
            private readonly string headerAccount;

            public Query(NameValueCollection values, string headerAccount)
            {
                this.values = values;
                this.headerAccount = headerAccount;
            }

            public string this[string name] { get { return values[name]; } }

            /// <summary>The account named in the request, else the one of the Account header.</summary>
            public string Account { get { return string.IsNullOrEmpty(values["account"]) ? headerAccount : values["account"]; } }

            public int Int(string name, int defaultValue = 0)
            {
                int value;
                return int.TryParse(values[name], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
            }

            public bool Bool(string name)
            {
                return values[name] == "1" || string.Equals(values[name], "true", StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>A comma separated list of numbers; empty when the request leaves it out.</summary>
            public List<int> Ints(string name)
            {
                return (values[name] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            }
        }

        private static JObject Ok(JObject data)
        {
            data["Code"] = Success;
            data["Message"] = "OK";
            return data;
        }

        private static JObject Fail(int code, string message)
        {
            return new JObject { ["Code"] = code, ["Message"] = message };
        }

        private static JObject List(IEnumerable<JToken> items, int? total = null)
        {
            var array = new JArray(items.Select(i => i.DeepClone()));
            return Ok(new JObject { ["Total"] = total ?? array.Count, ["Items"] = array });
        }

        private JObject WithItem(Query q, Func<StoreItem, JObject> answer)
        {
            StoreItem item = catalogue.Items.FirstOrDefault(i => i.ItemId == q.Int("itemId"));
            return item == null ? Fail(ParameterError, "no such game " + q["itemId"]) : answer(item);
        }

        private static JObject Without(JObject o, string name)
        {
            var copy = (JObject)o.DeepClone();
            copy.Remove(name);
            return copy;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Times go out in UTC.</summary>
        private static string Time(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        private JObject DistributorClient(JObject client)
        {
            JObject copy = Without(client, "UpdateDaysAgo");
            copy["UpdateTime"] = Time(started.AddDays(-(int)client["UpdateDaysAgo"]));
            return copy;
        }

        #endregion
    }
}
