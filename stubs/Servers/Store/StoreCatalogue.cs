// Stand-in: what the game store server stores. The catalogue (games, deals, coupons, promotions, regions, rates)
// comes from Data/store/catalogue.json; what users change (settings, wishlists, marks, reviews, claimed coupons,
// imports, reports) is kept in memory, per account.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers.Store
{
    public class StoreCatalogue
    {
        public string MinClientVersion { get; set; }
        public StoreSettings DefaultSettings { get; set; }
        public JArray SupportLocationList { get; set; }
        public JArray ExchangeRateList { get; set; }
        public JArray Categories { get; set; }
        public List<StoreItem> Items { get; set; }
        public List<StoreCoupon> Coupons { get; set; }
        public List<JObject> ItemCoupons { get; set; }
        public JArray Promotions { get; set; }
        public List<JObject> FeatureGames { get; set; }
        public List<JObject> AllPromotions { get; set; }
        public Dictionary<string, Dictionary<string, List<string>>> ThirdPartyWishlists { get; set; }
        public JObject NewestVersion { get; set; }
        public JObject InviteUrl { get; set; }
        public List<JObject> DistributorClients { get; set; }
        public JObject CortexDependency { get; set; }
        public string ShareUrl { get; set; }

        public static StoreCatalogue Load(string path)
        {
            return JsonConvert.DeserializeObject<StoreCatalogue>(File.ReadAllText(path));
        }

        /// <summary>Data/store/catalogue.json beside the running program or the stand-in assembly.</summary>
        public static string DefaultPath()
        {
            foreach (string dir in new[] { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(typeof(StoreCatalogue).Assembly.Location) })
            {
                string path = Path.Combine(dir ?? "", "Data", "store", "catalogue.json");
                if (File.Exists(path))
                    return path;
            }
            throw new FileNotFoundException("Data/store/catalogue.json not found");
        }
    }

    public class StoreItem
    {
        public int ItemId { get; set; }
        public string ItemTitle { get; set; }
        public JObject ItemCoverArt { get; set; }
        public List<int> ItemGenre { get; set; }
        public List<int> Categories { get; set; }
        public List<StoreDeal> Deals { get; set; }
        public int AddedDaysAgo { get; set; }
        public string Description { get; set; }
        public string SystemRequirement { get; set; }
        public string OriginalUrl { get; set; }
        public JArray Screenshots { get; set; }
        public JArray GameVideos { get; set; }
        public int ItemContentType { get; set; }
        public int ItemType { get; set; }
        public int Status { get; set; }
        public string Developer { get; set; }
        public string Publisher { get; set; }
        public int ReleaseDaysAgo { get; set; }
        public string SupportedLanguage { get; set; }
        public int RecommendForYou { get; set; }
        public int Unreleased { get; set; }
        public int AvailableInDays { get; set; }
        public JObject Metacritic { get; set; }
        public List<int> BundleItems { get; set; }
        public JObject HumbleBundle { get; set; }
    }

    public class StoreDeal
    {
        public int GameId { get; set; }
        public int Platform { get; set; }
        public double OriginalPrice { get; set; }
        public double BestPrice { get; set; }
        public string BuyUrl { get; set; }
        public double? EndsInHours { get; set; }
        public int CouponId { get; set; }
        public int DRM { get; set; } = -1;
        /// <summary>Set on a giveaway: the deal is sent as a giveaway coupon with this dashboard.</summary>
        public string GiveawayDashboardUrl { get; set; }
    }

    public class StoreCoupon
    {
        public int CouponId { get; set; }
        public int GameId { get; set; }
        public List<string> Codes { get; set; }
        public double CouponCurrentPrice { get; set; }
        public double CloseTime { get; set; }
        public int CouponType { get; set; }
        public string UseDescription { get; set; }
        public int ShowCouponLeft { get; set; }
        public double StartedHoursAgo { get; set; }
        public double EndsInHours { get; set; }
        /// <summary>The code is only handed out once the user paid: the stand-in has no payment, so it always answers unpaid.</summary>
        public bool RequiresPurchase { get; set; }
    }

    public class StoreSettings
    {
        public string Location { get; set; }
        public string Language { get; set; }
        public string Currency { get; set; }
        public int Notice { get; set; }
        public int Newsletter { get; set; }
        public int SyncCortexGames { get; set; }
        public int WishlistPolicy { get; set; }

        public StoreSettings Copy()
        {
            return (StoreSettings)MemberwiseClone();
        }
    }

    /// <summary>One account of the store and all it changed.</summary>
    public class StoreUser
    {
        public string Account;
        public int UserId;
        public string NickName;
        public StoreSettings Settings;
        /// <summary>Item id to the time it was added and where it came from (null: added in the store).</summary>
        public readonly Dictionary<int, Tuple<DateTime, string>> Wishlist = new Dictionary<int, Tuple<DateTime, string>>();
        /// <summary>Item id to the user's mark: interested or not.</summary>
        public readonly Dictionary<int, bool> Interest = new Dictionary<int, bool>();
        public readonly HashSet<int> Owned = new HashSet<int>();
        /// <summary>Coupon id to the code the user got.</summary>
        public readonly Dictionary<int, string> ClaimedCoupons = new Dictionary<int, string>();
        /// <summary>Platform to its import connection.</summary>
        public readonly Dictionary<string, StoreImport> Imports = new Dictionary<string, StoreImport>(StringComparer.OrdinalIgnoreCase);
        public readonly List<DateTime> Signs = new List<DateTime>();
    }

    public class StoreImport
    {
        public string OpenId;
        /// <summary>1 imported, 2 no permission (the platform's wishlist can't be read).</summary>
        public int Status;
        public readonly HashSet<int> ImportTypes = new HashSet<int> { 1 };
        public readonly List<string> UnavailableTitles = new List<string>();
    }

    public class StoreComment
    {
        public int CommentId;
        public int ItemId;
        public string Account;
        /// <summary>"Review" or "Comment" (a reply to the review ParentId).</summary>
        public string Type;
        public int ParentId;
        public string Title;
        public int Rating;
        public string Content;
        public DateTime UpdateTime;
        /// <summary>Account to its mark: 1 useful, 2 not useful.</summary>
        public readonly Dictionary<string, int> Marks = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        public readonly HashSet<string> Flags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }

    public class StoreReport
    {
        public string Account;
        public string Kind;
        public int Id;
        public string Value;
        public string Text;
        public DateTime Time;
    }
}
