// Stand-in (game store server, part 2): games and deals as the client reads them, lists with their filters,
// sorts and pages, wishlists and their imports, reviews, coupons and promotions.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers.Store
{
    public partial class StoreArea
    {
        #region Games and deals

        /// <summary>A game with all its deals; the fields of the cheapest deal stand at the top.</summary>
        private JObject ItemJson(StoreItem item, StoreUser user)
        {
            StoreDeal best = BestDeal(item);
            JObject o = DealJson(item, best, user);
            o["ItemId"] = item.ItemId;
            o["ItemTitle"] = item.ItemTitle;
            o["ItemCoverArt"] = item.ItemCoverArt;
            o["ItemGenre"] = new JArray(item.ItemGenre);
            o["Description"] = item.Description;
            o["SystemRequirement"] = item.SystemRequirement;
            o["OriginalUrl"] = item.OriginalUrl;
            o["Screenshots"] = item.Screenshots;
            o["GameVideos"] = item.GameVideos;
            o["ItemContentType"] = item.ItemContentType;
            o["ItemType"] = item.ItemType;
            o["Status"] = item.Status;
            o["ItemPromotionTime"] = o["GamePromotionTime"];
            o["AvailableTime"] = item.Unreleased == 1 ? Time(started.AddDays(item.AvailableInDays)) : Time(started.AddDays(-item.ReleaseDaysAgo));
            o["ReleaseDate"] = Time(started.AddDays(-item.ReleaseDaysAgo));
            o["Developer"] = item.Developer;
            o["Publisher"] = item.Publisher;
            o["SupportedLanguage"] = item.SupportedLanguage;
            o["RecommendForYou"] = item.RecommendForYou;
            o["BestPriceDistributor"] = best.Platform;
            o["DistributorGameList"] = new JArray(item.Deals.Select(d => DealJson(item, d, user)));
            o["Rating"] = new JArray(Ratings(item.ItemId));
            if (item.BundleItems != null)
                o["HumbleBundleTotal"] = item.BundleItems.Count;
            if (item.HumbleBundle != null)
                o["HumbleBundleTitle"] = item.HumbleBundle["Title"];
            if (user != null)
            {
                bool interested;
                o["InUserWishList"] = user.Wishlist.ContainsKey(item.ItemId) ? 1 : 0;
                o["UserInteresting"] = user.Interest.TryGetValue(item.ItemId, out interested) && interested ? 1 : 0;
                o["UserAlreadyOwn"] = user.Owned.Contains(item.ItemId) ? 1 : 0;
                Tuple<DateTime, string> wish;
                o["ImportFrom"] = user.Wishlist.TryGetValue(item.ItemId, out wish) && wish.Item2 != null ? new JArray(wish.Item2) : new JArray();
            }
            return o;
        }

        private JObject DealJson(StoreItem item, StoreDeal deal, StoreUser user)
        {
            var o = new JObject
            {
                ["GameId"] = deal.GameId,
                ["Platform"] = deal.Platform,
                ["OriginalPrice"] = deal.OriginalPrice,
                ["BestPrice"] = deal.BestPrice,
                ["Discount"] = deal.OriginalPrice > 0 ? Math.Round((deal.OriginalPrice - deal.BestPrice) / deal.OriginalPrice * 100) : 0,
                ["SavePrice"] = Math.Round(deal.OriginalPrice - deal.BestPrice, 2),
                ["BuyUrl"] = deal.BuyUrl,
                ["GamePromotionTime"] = deal.EndsInHours.HasValue ? Time(started.AddHours(deal.EndsInHours.Value)) : null,
                ["PriceUpdateTime"] = Time(started),
                ["Unreleased"] = item.Unreleased,
                ["Unavailable"] = 0,
                ["DRM"] = deal.DRM,
                ["SourceCurrency"] = "USD",
                ["SourceOriginalPrice"] = deal.OriginalPrice,
                ["SourceCurrentPrice"] = deal.BestPrice
            };
            if (deal.GiveawayDashboardUrl != null)
            {
                o["IsGiveawayCoupon"] = 2;
                o["GiveawayDashboardUrl"] = deal.GiveawayDashboardUrl;
            }
            StoreCoupon coupon = catalogue.Coupons.FirstOrDefault(c => c.CouponId == deal.CouponId && deal.CouponId != 0);
            if (coupon != null)
            {
                DateTime end = started.AddHours(coupon.EndsInHours);
                string code;
                o["CouponId"] = coupon.CouponId;
                o["CouponType"] = coupon.CouponType;
                o["TotalCoupons"] = coupon.Codes.Count;
                o["RemainingCoupons"] = RemainingCodes(coupon);
                o["CouponCode"] = user != null && user.ClaimedCoupons.TryGetValue(coupon.CouponId, out code) ? code : null;
                o["CouponCurrentPrice"] = coupon.CouponCurrentPrice;
                o["CouponCloseTime"] = coupon.CloseTime;
                o["CouponStartTime"] = Time(started.AddHours(-coupon.StartedHoursAgo));
                o["CouponEndTime"] = Time(end);
                o["CouponExpired"] = end < DateTime.UtcNow ? 1 : 0;
                o["ShowCouponLeft"] = coupon.ShowCouponLeft;
                o["UseDescription"] = coupon.UseDescription;
            }
            return o;
        }

        private static StoreDeal BestDeal(StoreItem item)
        {
            return item.Deals.OrderBy(d => d.BestPrice).First();
        }

        private IEnumerable<StoreComment> Reviews(StoreItem item)
        {
            return comments.Where(c => c.ItemId == item.ItemId && c.Type == "Review");
        }

        private IEnumerable<JObject> Ratings(int itemId)
        {
            return comments.Where(c => c.ItemId == itemId && c.Type == "Review").GroupBy(c => c.Rating).OrderBy(g => g.Key)
                .Select(g => new JObject { ["Rating"] = g.Key, ["Num"] = g.Count() });
        }

        private JObject Bundle(StoreItem bundle, StoreUser user)
        {
            if (bundle.BundleItems == null)
                return Fail(ParameterError, bundle.ItemTitle + " is no bundle");
            JObject answer = List(catalogue.Items.Where(i => bundle.BundleItems.Contains(i.ItemId)).Select(i => ItemJson(i, user)));
            answer["Bundle"] = ItemJson(bundle, user);
            return answer;
        }

        private JObject HumbleBundle(StoreItem bundle)
        {
            if (bundle.HumbleBundle == null)
                return Fail(ParameterError, bundle.ItemTitle + " is no Humble Bundle");
            StoreDeal deal = BestDeal(bundle);
            var tiers = bundle.HumbleBundle["Items"].Select(tier =>
            {
                var games = catalogue.Items.Where(i => tier["ItemIds"].Values<int>().Contains(i.ItemId)).ToList();
                return new JObject
                {
                    ["SourceType"] = tier["SourceType"], ["SourceCurrency"] = "USD",
                    ["SourceOriginalPrice"] = tier["OriginalPrice"], ["SourceCurrentPrice"] = tier["BestPrice"],
                    ["OriginalPrice"] = tier["OriginalPrice"], ["BestPrice"] = tier["BestPrice"], ["Discount"] = tier["Discount"],
                    ["BuyUrl"] = deal.BuyUrl, ["GameId"] = bundle.ItemId, ["Platform"] = deal.Platform,
                    ["SourcePromotionTime"] = deal.EndsInHours.HasValue ? Time(started.AddHours(deal.EndsInHours.Value)) : null,
                    ["SourceTitle"] = new JArray(games.Select(g => new JObject { ["Title"] = g.ItemTitle, ["ItemId"] = g.ItemId })),
                    ["SourceImages"] = new JArray(games.Select(g => new JObject { ["ImageUrl"] = g.ItemCoverArt["SmallImageUrl"], ["ItemId"] = g.ItemId }))
                };
            });
            JObject answer = List(tiers);
            answer["Description"] = bundle.HumbleBundle["Description"];
            return answer;
        }

        private JObject FeatureGame(JObject feature, StoreUser user)
        {
            JObject o = Without(feature, "ItemId");
            StoreItem item = catalogue.Items.FirstOrDefault(i => feature["ItemId"] != null && i.ItemId == (int)feature["ItemId"]);
            if (item != null)
                o["Item"] = ItemJson(item, user);
            return o;
        }

        private JObject MarkItem(Query q, StoreUser user)
        {
            return WithItem(q, item =>
            {
                user.Interest[item.ItemId] = q.Bool("interesting");
                if (q.Bool("owned"))
                    user.Owned.Add(item.ItemId);
                else
                    user.Owned.Remove(item.ItemId);
                return Ok(new JObject());
            });
        }

        #endregion

        #region Lists

        /// <summary>Filters of the game lists: category, genres, distributors, key, content types, expiry, free games, owned games.</summary>
        private IEnumerable<StoreItem> Filter(IEnumerable<StoreItem> items, Query q, StoreUser user)
        {
            int category = q.Int("category");
            List<int> genres = q.Ints("genres"), distributors = q.Ints("distributors"), types = q.Ints("types");
            string key = q["key"];
            int expire = q.Int("expire", 1);
            // the client sends minus the UTC offset in hours; "today" ends at the user's midnight
            DateTime localNow = DateTime.UtcNow.AddHours(-q.Int("timezoneOffset"));
            DateTime endOfToday = localNow.Date.AddDays(1).AddHours(q.Int("timezoneOffset"));
            return items.Where(i =>
            {
                StoreDeal best = BestDeal(i);
                DateTime? end = best.EndsInHours.HasValue ? started.AddHours(best.EndsInHours.Value) : (DateTime?)null;
                return (category == 0 || i.Categories.Contains(category))
                    && (genres.Count == 0 || i.ItemGenre.Any(genres.Contains))
                    && (distributors.Count == 0 || i.Deals.Any(d => distributors.Contains(d.Platform)))
                    && (string.IsNullOrEmpty(key) || i.ItemTitle.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)
                    && (types.Count == 0 || types.Contains(ContentType(i)) || types.Contains(i.Unreleased == 1 ? 7 : 6))
                    && (expire <= 1 || (end.HasValue && end > DateTime.UtcNow && end < ExpiryLimit(expire, endOfToday, localNow)))
                    && (q["containsFree"] == null || q.Bool("containsFree") || best.BestPrice > 0)
                    && !(q.Bool("hideOwned") && user != null && user.Owned.Contains(i.ItemId));
            });
        }

        /// <summary>GameTypeSearchOptions: 1 full game, 2 DLC, 3 bundle (GameTypes 2 to 4), 5 anything else
        /// (and, beside these, 6 released, 7 pre-order).</summary>
        private static int ContentType(StoreItem item)
        {
            if (item.ItemType >= 2 && item.ItemType <= 4)
                return 3;
            return item.ItemContentType == 1 ? 2 : item.ItemContentType == 0 ? 1 : 5;
        }

        /// <summary>ExpireTimeTypes: 2 today, 3 tomorrow, 4 within a week, 5 within a month, 6 this year.</summary>
        private static DateTime ExpiryLimit(int expire, DateTime endOfToday, DateTime localNow)
        {
            switch (expire)
            {
                case 2: return endOfToday;
                case 3: return endOfToday.AddDays(1);
                case 4: return DateTime.UtcNow.AddDays(7);
                case 6: return endOfToday.AddDays((new DateTime(localNow.Year + 1, 1, 1) - localNow.Date).Days - 1);
                default: return DateTime.UtcNow.AddDays(30);
            }
        }

        /// <summary>GameSorts: 0 price, 1 saving percentage, 2 title, 3 title reversed, 4 saving, 5 price reversed,
        /// 6 newest first, 7 oldest first, 8 relevance to the key, 9 most wished first, 10 best average rating first,
        /// 11 most reviews first, 12 ending soonest first.</summary>
        private IEnumerable<StoreItem> Sort(IEnumerable<StoreItem> items, Query q, Func<StoreItem, DateTime> added)
        {
            added = added ?? (i => started.AddDays(-i.AddedDaysAgo));
            string key = q["key"] ?? "";
            switch (q.Int("sort"))
            {
                case 0: return items.OrderBy(i => BestDeal(i).BestPrice).ThenBy(i => i.ItemTitle);
                case 1: return items.OrderByDescending(i => Discount(BestDeal(i))).ThenBy(i => i.ItemTitle);
                case 2: return items.OrderBy(i => i.ItemTitle, StringComparer.OrdinalIgnoreCase);
                case 3: return items.OrderByDescending(i => i.ItemTitle, StringComparer.OrdinalIgnoreCase);
                case 4: return items.OrderByDescending(i => BestDeal(i).OriginalPrice - BestDeal(i).BestPrice).ThenBy(i => i.ItemTitle);
                case 5: return items.OrderByDescending(i => BestDeal(i).BestPrice).ThenBy(i => i.ItemTitle);
                case 7: return items.OrderBy(added);
                case 8:
                    return items.OrderBy(i => i.ItemTitle.StartsWith(key, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                        .ThenBy(i => i.ItemTitle.IndexOf(key, StringComparison.OrdinalIgnoreCase)).ThenBy(i => i.ItemTitle);
                case 9: return items.OrderByDescending(i => users.Values.Count(u => u.Wishlist.ContainsKey(i.ItemId))).ThenBy(i => i.ItemTitle);
                case 10: return items.OrderByDescending(i => Reviews(i).Select(c => (double)c.Rating).DefaultIfEmpty().Average())
                        .ThenByDescending(i => Reviews(i).Count()).ThenBy(i => i.ItemTitle);
                case 11: return items.OrderByDescending(i => Reviews(i).Count()).ThenBy(i => i.ItemTitle);
                case 12: return items.OrderBy(i => BestDeal(i).EndsInHours ?? double.MaxValue).ThenBy(i => i.ItemTitle);
                default: return items.OrderByDescending(added);
            }
        }

        private static double Discount(StoreDeal deal)
        {
            return deal.OriginalPrice > 0 ? (deal.OriginalPrice - deal.BestPrice) / deal.OriginalPrice : 0;
        }

        /// <summary>Page "page" (from 1) of "pageSize" games, with the count of the whole list.</summary>
        private JObject Page(IEnumerable<StoreItem> items, Query q, StoreUser user)
        {
            var all = items.ToList();
            int size = Math.Max(1, q.Int("pageSize", 20));
            int page = Math.Max(1, q.Int("page", 1));
            return List(all.Skip((page - 1) * size).Take(size).Select(i => ItemJson(i, user)), all.Count);
        }

        private JObject CategoryGames(Query q, StoreUser user)
        {
            int id = q.Int("categoryId");
            JToken byName = catalogue.Categories.FirstOrDefault(c => (int)c["CategoryId"] == id)
                ?? catalogue.Categories.FirstOrDefault(c => Same((string)c["Name"], q["name"]));
            if (byName == null)
                return Fail(ParameterError, "no such category");
            id = (int)byName["CategoryId"];
            return Page(catalogue.Items.Where(i => i.Categories.Contains(id)).OrderByDescending(i => started.AddDays(-i.AddedDaysAgo)), q, user);
        }

        /// <summary>
        /// Games recommended to the user: the store's picks and games sharing a genre with the wishlist, less what the user
        /// wishes, owns or marked not interesting. With "interesting" off: the games marked not interesting.
        /// With an item id: the games sharing a genre with that one ("more like this").
        /// </summary>
        private IEnumerable<StoreItem> Recommended(Query q, StoreUser user)
        {
            bool interested;
            Func<StoreItem, bool> notInterested = i => user.Interest.TryGetValue(i.ItemId, out interested) && !interested;
            if (q["interesting"] != null && !q.Bool("interesting"))
                return catalogue.Items.Where(notInterested);
            var wishedGenres = catalogue.Items.Where(i => user.Wishlist.ContainsKey(i.ItemId)).SelectMany(i => i.ItemGenre).ToList();
            StoreItem like = catalogue.Items.FirstOrDefault(i => i.ItemId == q.Int("itemId"));
            return catalogue.Items.Where(i => like != null
                    ? i != like && i.ItemGenre.Any(like.ItemGenre.Contains)
                    : (i.RecommendForYou == 1 || i.ItemGenre.Any(wishedGenres.Contains)) && !user.Wishlist.ContainsKey(i.ItemId))
                .Where(i => !notInterested(i) && !user.Owned.Contains(i.ItemId));
        }

        /// <summary>Titles holding the key, those starting with it first.</summary>
        private static JObject SearchKeys(IEnumerable<StoreItem> items, Query q)
        {
            string key = q["key"] ?? "";
            var titles = items.Select(i => i.ItemTitle).Where(t => t.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(t => t.StartsWith(key, StringComparison.OrdinalIgnoreCase) ? 0 : 1).ThenBy(t => t)
                .Take(q.Int("count", 10));
            return List(titles.Select(t => new JValue(t)));
        }

        #endregion

        #region Wishlist

        private JObject WishList(Query q, StoreUser user)
        {
            var wished = catalogue.Items.Where(i => user.Wishlist.ContainsKey(i.ItemId));
            var all = Sort(Filter(wished, q, user), q, i => user.Wishlist[i.ItemId].Item1).ToList();
            int length = Math.Max(1, q.Int("length", 20));
            return List(all.Skip(Math.Max(0, q.Int("offset"))).Take(length).Select(i => ItemJson(i, user)), all.Count);
        }

        private JObject AddWish(StoreUser user, StoreItem item, string source)
        {
            if (!user.Wishlist.ContainsKey(item.ItemId))
                user.Wishlist[item.ItemId] = Tuple.Create(DateTime.UtcNow.AddTicks(user.Wishlist.Count), source);
            return Ok(new JObject());
        }

        private JObject ShareInfo(StoreUser user)
        {
            if (user.Settings.WishlistPolicy != 1)
                return Fail(Failed, "the wishlist is private");
            StoreItem first = catalogue.Items.Where(i => user.Wishlist.ContainsKey(i.ItemId)).OrderBy(i => user.Wishlist[i.ItemId].Item1).FirstOrDefault();
            return Ok(new JObject
            {
                ["ShareUrl"] = string.Format(catalogue.ShareUrl, user.UserId),
                ["ShareImage"] = first == null ? "" : (string)first.ItemCoverArt["BigImageUrl"]
            });
        }

        /// <summary>Reads the user's wishlist on another platform: the games the store sells join the wishlist, the others are listed as unavailable.</summary>
        private JObject ImportWishlist(Query q, StoreUser user)
        {
            string platform = (q["platform"] ?? "").ToLowerInvariant();
            Dictionary<string, List<string>> wishlists;
            if (string.IsNullOrEmpty(q["openId"]) || !catalogue.ThirdPartyWishlists.TryGetValue(platform, out wishlists))
                return Fail(ParameterError, "no platform " + platform + " or no id");
            var import = new StoreImport { OpenId = q["openId"], Status = 2 };
            List<string> titles;
            if (wishlists.TryGetValue(import.OpenId, out titles))
            {
                import.Status = 1;
                foreach (string title in titles)
                {
                    StoreItem item = catalogue.Items.FirstOrDefault(i => Same(i.ItemTitle, title));
                    if (item == null)
                        import.UnavailableTitles.Add(title);
                    else
                        AddWish(user, item, platform);
                }
            }
            user.Imports[platform] = import;
            return Ok(new JObject());
        }

        private static JObject ImportStatus(Query q, StoreUser user)
        {
            StoreImport import;
            if (!user.Imports.TryGetValue(q["platform"] ?? "", out import))
                return Ok(new JObject { ["Status"] = 0, ["Title"] = new JArray() });
            return Ok(new JObject { ["Status"] = import.Status, ["Title"] = new JArray(import.UnavailableTitles) });
        }

        private static JObject ImportConnectStatus(StoreUser user)
        {
            return List(user.Imports.SelectMany(p => p.Value.ImportTypes.Select(t => new JObject
            {
                ["Distributor"] = p.Key, ["Status"] = p.Value.Status == 1 ? 1 : 0, ["ImportType"] = t
            })));
        }

        private static JObject ImportResult(Query q, StoreUser user)
        {
            int type = q.Int("importType", 1);
            return List(user.Imports.Where(p => p.Value.ImportTypes.Contains(type)).Select(p => new JObject
            {
                ["Distributor"] = p.Key, ["Title"] = new JArray(p.Value.UnavailableTitles), ["Status"] = p.Value.Status
            }));
        }

        private static JObject SetImportType(Query q, StoreUser user)
        {
            StoreImport import;
            if (!user.Imports.TryGetValue(q["platform"] ?? "", out import))
                return Fail(Failed, "no import from " + q["platform"]);
            if (q.Bool("enable"))
                import.ImportTypes.Add(q.Int("importType"));
            else
                import.ImportTypes.Remove(q.Int("importType"));
            return Ok(new JObject());
        }

        #endregion

        #region Reviews

        private JObject CommentJson(StoreComment c, StoreUser viewer)
        {
            StoreUser author = FindUser(c.Account);
            int mark;
            return new JObject
            {
                ["CommentId"] = c.CommentId, ["UpdateTime"] = Time(c.UpdateTime), ["Title"] = c.Title, ["Rating"] = c.Rating,
                ["Content"] = c.Content, ["CommentParentId"] = c.ParentId, ["CommentType"] = c.Type,
                ["UserId"] = author == null ? 0 : author.UserId, ["NickName"] = author == null ? c.Account : author.NickName ?? c.Account,
                ["Avatar"] = "",
                // the viewer's own mark: 1 useful, 0 not useful, null none
                ["UserMaked"] = viewer != null && c.Marks.TryGetValue(viewer.Account, out mark) ? (mark == 1 ? 1 : 0) : (int?)null,
                ["UserFlagInappropriate"] = viewer != null && c.Flags.Contains(viewer.Account),
                ["MakeUsefulNum"] = c.Marks.Values.Count(v => v == 1),
                ["MakeUnusefulNum"] = c.Marks.Values.Count(v => v == 2)
            };
        }

        /// <summary>Type 0: the game's reviews, newest first; type 1: the replies to review parentId, oldest first.</summary>
        private JObject ReviewList(Query q, StoreUser user)
        {
            int itemId = q.Int("itemId");
            var list = q.Int("type") == 1
                ? comments.Where(c => c.Type == "Comment" && c.ParentId == q.Int("parentId")).OrderBy(c => c.UpdateTime).ToList()
                : comments.Where(c => c.Type == "Review" && c.ItemId == itemId).OrderByDescending(c => c.UpdateTime).ToList();
            int size = Math.Max(1, q.Int("pageSize", 10));
            int page = Math.Max(1, q.Int("page", 1));
            return List(list.Skip((page - 1) * size).Take(size).Select(c => CommentJson(c, user)), list.Count);
        }

        /// <summary>One review per user and game: writing again changes it.</summary>
        private JObject CreateReview(Query q, StoreUser user)
        {
            int rating = q.Int("rating");
            if (rating < 1 || rating > 5 || string.IsNullOrWhiteSpace(q["content"]))
                return Fail(ParameterError, "a review needs a rating from 1 to 5 and a text");
            return WithItem(q, item =>
            {
                StoreComment review = comments.FirstOrDefault(c => c.Type == "Review" && c.ItemId == item.ItemId && Same(c.Account, user.Account));
                if (review == null)
                {
                    review = new StoreComment { CommentId = nextCommentId++, ItemId = item.ItemId, Account = user.Account, Type = "Review", ParentId = -1 };
                    comments.Add(review);
                }
                review.Title = q["title"];
                review.Rating = rating;
                review.Content = q["content"];
                review.UpdateTime = NextTime();
                return Ok(CommentJson(review, user));
            });
        }

        private JObject CreateComment(Query q, StoreUser user)
        {
            StoreComment parent = comments.FirstOrDefault(c => c.Type == "Review" && c.CommentId == q.Int("parentId") && c.ItemId == q.Int("itemId"));
            if (parent == null || string.IsNullOrWhiteSpace(q["content"]))
                return Fail(ParameterError, "a reply needs a review of the game and a text");
            var reply = new StoreComment
            {
                CommentId = nextCommentId++, ItemId = parent.ItemId, Account = user.Account, Type = "Comment",
                ParentId = parent.CommentId, Content = q["content"], UpdateTime = NextTime()
            };
            comments.Add(reply);
            return Ok(CommentJson(reply, user));
        }

        /// <summary>Useful marks (0 none, 1 useful, 2 not useful) or the inappropriate flag; nobody marks his own words.</summary>
        private JObject MarkComment(Query q, StoreUser user, bool useful)
        {
            StoreComment comment = comments.FirstOrDefault(c => c.CommentId == q.Int("commentId"));
            if (comment == null)
                return Fail(ParameterError, "no such comment");
            if (Same(comment.Account, user.Account))
                return Fail(Failed, "one's own review can't be marked");
            int mark = q.Int("mark");
            if (useful && (mark == 1 || mark == 2))
                comment.Marks[user.Account] = mark;
            else if (useful)
                comment.Marks.Remove(user.Account);
            else if (q.Bool("mark"))
                comment.Flags.Add(user.Account);
            else
                comment.Flags.Remove(user.Account);
            return Ok(new JObject());
        }

        /// <summary>Now, but never twice the same time, so that the order of writing holds.</summary>
        private DateTime NextTime()
        {
            DateTime now = DateTime.UtcNow;
            DateTime last = comments.Count == 0 ? DateTime.MinValue : comments.Max(c => c.UpdateTime);
            return now > last.AddSeconds(1) ? now : last.AddSeconds(1);
        }

        #endregion

        #region Coupons and promotions

        private int RemainingCodes(StoreCoupon coupon)
        {
            int handedOut;
            handedOutCodes.TryGetValue(coupon.CouponId, out handedOut);
            return coupon.Codes.Count - handedOut;
        }

        /// <summary>Hands the user the next free code of a coupon (the same one when asked again).</summary>
        private JObject ClaimCoupon(Query q, StoreUser user)
        {
            StoreCoupon coupon = catalogue.Coupons.FirstOrDefault(c => c.CouponId == q.Int("couponId"));
            if (coupon == null)
                return Fail(ParameterError, "no such coupon");
            string code;
            if (!user.ClaimedCoupons.TryGetValue(coupon.CouponId, out code))
            {
                if (coupon.RequiresPurchase)
                    return Fail(Failed, "unpaid: this code is sent once the purchase is paid");
                if (started.AddHours(coupon.EndsInHours) < DateTime.UtcNow)
                    return Fail(Failed, "the coupon has expired");
                if (RemainingCodes(coupon) <= 0)
                    return Fail(Failed, "no code left");
                code = coupon.Codes[coupon.Codes.Count - RemainingCodes(coupon)];
                handedOutCodes[coupon.CouponId] = coupon.Codes.Count - RemainingCodes(coupon) + 1;
                user.ClaimedCoupons[coupon.CouponId] = code;
            }
            return Ok(new JObject { ["CouponCode"] = code, ["RemainingCoupons"] = RemainingCodes(coupon), ["CouponCloseTime"] = coupon.CloseTime });
        }

        /// <summary>Filter 0: every promotion; 1: those whose coupon the user claimed.</summary>
        private JObject AllPromotions(Query q, StoreUser user)
        {
            bool owned = q.Int("filter") == 1;
            if (owned && user == null)
                return Fail(Failed, "account " + q.Account + " has not logged in to the store");
            var list = catalogue.AllPromotions
                .Where(p => !owned || (p["PromotionCouponId"] != null && user.ClaimedCoupons.ContainsKey((int)p["PromotionCouponId"])))
                .Select(p =>
                {
                    JObject o = ItemJson(catalogue.Items.First(i => i.ItemId == (int)p["ItemId"]), user);
                    o.Merge(p.DeepClone());
                    return o;
                });
            return List(list);
        }

        #endregion
    }
}
