using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Stubs.Servers.Store;
using Xunit;

namespace Ixtelin.Evnelia.Tests.GameStore
{
    /// <summary>
    /// The store jobs through GameStoreClient against the stand-in store (one account per test).
    /// </summary>
    public class GameStoreClientTests : IClassFixture<StoreFixture>
    {
        /// <summary>
        /// One StoreFixture instance is shared by all tests in this class, so it outlives any
        /// single test.
        /// </summary>
        private readonly StoreFixture fixture;

        public GameStoreClientTests(StoreFixture fixture)
        {
            this.fixture = fixture;
        }

        private static void Success(IGameStoreResponse response)
        {
            // On failure the message shows the status and the store's description, not just false.
            Assert.True(response.Status == GameStoreResponseStatuses.Success, response.Status + ": " + response.Description);
        }

        private static List<string> Names(IEnumerable<Game> games)
        {
            return games.Select(g => g.Name).ToList();
        }

        private Task<IGameStoreResponse<IEnumerable<Game>>> Games(GameStoreClient client, string account, IEnumerable<GameGenres> genres = null, string key = null,
            GameSorts sort = GameSorts.Title, IEnumerable<GameTypeSearchOptions> types = null, ExpireTimeTypes expire = ExpireTimeTypes.All,
            bool containsFree = true, bool hideOwned = false, int page = 1, int pageSize = 20)
        {
            // Passes arguments by position; the two nulls and the 0 after account are left fixed,
            // and the defaults give title order, every expire time, free games included, page 1 of
            // 20.
            return client.GetGamesAsync(null, genres, null, key, sort, types, expire, containsFree, account, 0, hideOwned, page, pageSize);
        }

        // G1
        [Fact]
        public async Task LoginBringsUserSettingsRegionsAndExchangeRates()
        {
            const string account = "g1@test.example";
            GameStoreClient client = fixture.Client(account);

            IGameStoreResponse<LoginResult> login = await client.LoginAsync(account, "id-g1", "token-g1", "g1");

            Success(login);
            Assert.True(login.Data.MaxineUserID > 0);
            Assert.Equal("us", login.Data.Setting.Region);
            Assert.Equal(WishlistPrivacy.Public, login.Data.Setting.WishlistPrivacy);
            // The server time only has to fall within a minute of local time either way.
            Assert.InRange(login.Data.ServerTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal(ServerStates.Normal, login.Data.Regions.Single(r => r.TwoLetterISORegionName == "US").ServerState);
            Assert.Equal(ServerStates.Maintaining, login.Data.Regions.Single(r => r.TwoLetterISORegionName == "CA").ServerState);
            Assert.Contains("IE", login.Data.Regions.Single(r => r.TwoLetterISORegionName == "GB").TwoLetterISOCountryNames);
            Assert.Equal(0.92, login.Data.ExchangeRates.Single(e => e.Currency == "USD").Rates.Single(r => r.Currency == "EUR").Rate);

            Success(await client.SetUserRegion(account, "GB"));
            // The region set as "GB" is read back in lower case.
            Assert.Equal("gb", (await client.GetUserRegion(account)).Data);
            Assert.Equal(GameStoreResponseStatuses.ParameterError, (await client.SetUserRegion(account, "DE")).Status);
            // After the rejected "DE" the region stays "gb", so a failed set leaves the stored
            // value alone.
            Assert.Equal("gb", (await client.GetUserRegion(account)).Data);
        }

        // G2
        [Fact]
        public async Task LatestPageReadsCategoriesFeaturedGamesAndCategoryPages()
        {
            const string account = "g2@test.example";
            GameStoreClient client = await fixture.LoggedInAsync(account);

            IGameStoreResponse<IEnumerable<Category>> categories = await client.GetCategories();
            Success(categories);
            // Hidden categories are filtered out here; the rest keep the store's order.
            Assert.Equal(new[] { "NewAndNoteworthy", "EditorPicks", "WhatIsHot" }, categories.Data.Where(c => c.IsVisible).Select(c => c.Name));
            // Languages maps language codes to the category's translated name.
            Assert.Equal("Nouveautés", categories.Data.First().Languages["fr"]);

            IGameStoreResponse<IEnumerable<FeatureGame>> features = await client.GetFeatureGamesAsync(account);
            Success(features);
            FeatureGame featured = features.Data.First();
            Assert.Equal(FeatureTypes.Game, featured.Type);
            Assert.Equal("Neon Siege", featured.Game.Name);
            Assert.Equal(GameDistributors.Origin, featured.Game.BestDeal.Distributor);
            Assert.Equal(3, features.Data.Single(f => f.Type == FeatureTypes.Category).CategoryID);
            Assert.Equal(PromotionTypes.GameCategory, (await client.GetPromotionsAsync()).Data.First().PromotionType);

            // "more": the category's games page by page, newest first
            var first = (await client.GetCategoryGamesAsync(2, "NewAndNoteworthy", account, 1, 4)).Data.ToList();
            // Page size 4: page 1 holds 4 and page 2 holds 2, and the six distinct IDs show the
            // pages do not overlap.
            var second = (await client.GetCategoryGamesAsync(2, "NewAndNoteworthy", account, 2, 4)).Data.ToList();
            Assert.Equal(4, first.Count);
            Assert.Equal(2, second.Count);
            Assert.Equal("Puzzle Parade", first[0].Name);
            Assert.Equal(6, first.Concat(second).Select(g => g.ID).Distinct().Count());
            Assert.All(first.Concat(second), g => Assert.NotNull(g.BestDeal));
        }

        // G3
        [Fact]
        public async Task SearchFiltersSortsAndPagesAllGames()
        {
            const string account = "g3@test.example";
            GameStoreClient client = await fixture.LoggedInAsync(account);

            var strategy = await Games(client, account, genres: new[] { GameGenres.Strategy }, sort: GameSorts.Price);
            Success(strategy);
            Assert.Equal(new[] { "Kingdom Ledger", "Starfall Tactics", "Echo Strategy Bundle" }, Names(strategy.Data));
            Assert.Equal(new[] { "Neon Siege", "Neon Siege: Night Ops" }, Names((await Games(client, account, key: "neon", sort: GameSorts.Relevance)).Data));
            // Only the DLC entry is left when the type filter asks for DLC.
            Assert.Equal(new[] { "Neon Siege: Night Ops" }, Names((await Games(client, account, types: new[] { GameTypeSearchOptions.DLC })).Data));
            Assert.DoesNotContain("Free Orbit", Names((await Games(client, account, containsFree: false)).Data));
            // The week filter leaves seven games, listed by title.
            Assert.Equal(new[] { "Cavern of Echoes", "Iron Road Rally", "Mythic Shards", "Neon Siege: Night Ops", "Puzzle Parade", "Skyline Racer VR", "Starfall Tactics" },
                Names((await Games(client, account, expire: ExpireTimeTypes.ExpiresWithinAWeek)).Data));

            var page1 = Names((await Games(client, account, pageSize: 5)).Data);
            // With 5 per page, page 3 holds the last two titles, so the full list has 5 + 5 + 2 =
            // 12 games, starting with "Cavern of Echoes".
            var page3 = Names((await Games(client, account, page: 3, pageSize: 5)).Data);
            Assert.Equal("Cavern of Echoes", page1[0]);
            Assert.Equal(new[] { "Skyline Racer VR", "Starfall Tactics" }, page3);

            Success(await client.SetGameMarkAsync(account, 7, true, true));
            // After game 7 is marked with both flags true, hideOwned drops "Free Orbit" from the
            // list.
            Assert.DoesNotContain("Free Orbit", Names((await Games(client, account, hideOwned: true)).Data));

            // Tips for "s" are capped at 3 and are not in title order.
            IGameStoreResponse<IEnumerable<string>> tips = await client.GetSearchTipsAsync("s", 3);
            Assert.Equal(new[] { "Skyline Racer VR", "Starfall Tactics", "Cavern of Echoes" }, tips.Data);
        }

        // G4
        [Fact]
        public async Task RecommendedGamesFollowTheUsersMarks()
        {
            const string account = "g4@test.example";
            GameStoreClient client = await fixture.LoggedInAsync(account);
            // gameId 0 asks for the general list; a nonzero ID asks for games like that one, and
            // interesting picks the interested or not-interested list.
            Func<bool, int, Task<List<string>>> recommended = async (interesting, gameId) => Names((await client.GetRecommendedGamesAsync(
                null, null, null, null, GameSorts.Title, null, ExpireTimeTypes.All, true, account, 0, interesting, gameId, 1, 20)).Data);

            // Before any marks, five games are recommended as interesting.
            Assert.Equal(new[] { "Cavern of Echoes", "Dust Arena", "Mythic Shards", "Neon Siege", "Starfall Tactics" }, await recommended(true, 0));

            Success(await client.SetGameMarkAsync(account, 4, false, false));
            Success(await client.SetGameMarkAsync(account, 12, true, true));

            // After the marks two games leave the interested list: "Neon Siege" moves to the
            // not-interested list below, and "Dust Arena" appears in neither.
            Assert.Equal(new[] { "Cavern of Echoes", "Mythic Shards", "Starfall Tactics" }, await recommended(true, 0));
            Assert.Equal(new[] { "Neon Siege" }, await recommended(false, 0));
            Game owned = (await client.GetGame(12)).Data;
            // Game 12, marked with both flags true, reads as owned and interesting.
            Assert.True(owned.IsAlreadyOwn && owned.IsUserInterested);
            // more like this: games sharing a genre
            Assert.Equal(new[] { "Echo Strategy Bundle", "Kingdom Ledger" }, await recommended(true, 1));
            // The recommended tips keep their own order, which differs from the plain tips for
            // "s".
            Assert.Equal(new[] { "Starfall Tactics", "Cavern of Echoes", "Mythic Shards" }, (await client.GetRecommendedSearchTipsAsync("s", 10, account)).Data);
        }

        // G5
        [Fact]
        public async Task GameDetailCarriesMediaDealsCouponsAndScore()
        {
            GameStoreClient client = await fixture.LoggedInAsync("g5@test.example");

            // Game 1 is "Starfall Tactics", whose GOG deal holds coupon 501 used in the coupon
            // test.
            IGameStoreResponse<Game> detail = await client.GetGameDetailAsync(1);

            Success(detail);
            Game game = detail.Data;
            Assert.Equal("About Starfall Tactics.", game.Description);
            Assert.Equal(2, game.Screenshots.Count);
            Assert.Single(game.Videos);
            Assert.Equal(new[] { "Strategy" }, game.Genres.Select(g => g.ToString()));
            Assert.Equal(GameContentTypes.FullGame, game.ContentType);
            Assert.Equal(2, game.Deals.Count);
            // The assertion accepts a promotion time between 19 and 21 hours from now.
            Assert.InRange(game.PromotionTime.Value, DateTime.Now.AddHours(19), DateTime.Now.AddHours(21));
            Deal gog = game.Deals.Single(d => d.Distributor == GameDistributors.GOG);
            Assert.Equal(501, gog.CouponID);
            Assert.Equal(2, gog.TotalCouponCount);
            // Each deal points back to the very same Game object that holds it.
            Assert.Same(game, gog.Game);

            IGameStoreResponse<Metacritic> score = await client.GetMetacritic(1);
            Assert.Equal(86, score.Data.Score);
            // Game 2 has no score, so the call reports Failed rather than an empty score.
            Assert.Equal(GameStoreResponseStatuses.Failed, (await client.GetMetacritic(2)).Status);
            Assert.Equal("-10%", (await client.GetGameCoupons(1)).Data.Single().ShortTitle);
        }

        // G6
        [Fact]
        public async Task PriceComparisonPicksTheBestDealAndReadsBundles()
        {
            const string account = "g6@test.example";
            GameStoreClient client = await fixture.LoggedInAsync(account);

            Game game = (await client.GetGame(8)).Data;
            IGameStoreResponse<IEnumerable<Deal>> deals = await client.GetDealsAsync(8);

            // Of the two deals the GOG one is cheaper, and BestDeal is that same object.
            Assert.Same(game.Deals.Single(d => d.Distributor == GameDistributors.GOG), game.BestDeal);
            Assert.Equal(24.99, game.BestDeal.DiscountPrice);
            // Prices are sorted before comparing, so the store's deal order does not matter.
            Assert.Equal(new[] { 29.99, 24.99 }, deals.Data.Select(d => d.DiscountPrice).OrderByDescending(p => p));

            IGameStoreResponse<BundleInfo> bundle = await client.GetBundleInfoAsync(10, account);
            Success(bundle);
            Assert.Equal("Echo Strategy Bundle", bundle.Data.Bundle.Name);
            Assert.Equal(new[] { "Kingdom Ledger", "Starfall Tactics" }, Names(bundle.Data.Games).OrderBy(n => n));
            // Game 1 is not a bundle, so asking for its bundle info is a parameter error.
            Assert.Equal(GameStoreResponseStatuses.ParameterError, (await client.GetBundleInfoAsync(1, account)).Status);

            IGameStoreResponse<HumbleBundle> humble = await client.GetHumbleBundle(10);
            Assert.Equal(2, humble.Data.Items.Count);
            // The names of the second item come in the store's order, not alphabetically.
            Assert.Equal(new[] { "Starfall Tactics", "Kingdom Ledger" }, humble.Data.Items[1].GameNames.Select(n => n.Name));
        }

        // G7
        [Fact]
        public async Task WishlistAddListRemoveAndStatus()
        {
            const string account = "g7@test.example";
            GameStoreClient client = await fixture.LoggedInAsync(account);
            // The wishlist pages by offset and length rather than page number.
            Func<int, int, Task<List<string>>> wishes = async (offset, length) => Names((await client.GetWishesAsync(
                null, null, null, null, GameSorts.Title, null, ExpireTimeTypes.All, true, account, 0, offset, length)).Data);

            // Added in the order 3, 8, 1, but listed by title.
            foreach (int id in new[] { 3, 8, 1 })
                Success(await client.AddWishAsync(account, id));

            Assert.True((await client.IsWishAsync(account, 3)).Data);
            Assert.False((await client.IsWishAsync(account, 2)).Data);
            Assert.Equal(new[] { "Cavern of Echoes", "Mythic Shards", "Starfall Tactics" }, await wishes(0, 10));
            // Offset 1 with length 1 gives the second title only.
            Assert.Equal(new[] { "Mythic Shards" }, await wishes(1, 1));
            Assert.Equal(new[] { "Mythic Shards" }, (await client.GetWishlistSearchTipsAsync("my", 10, account)).Data);

            Success(await client.RemoveWishAsync(account, 8));

            Assert.False((await client.IsWishAsync(account, 8)).Data);
            Assert.Equal(new[] { "Cavern of Echoes", "Starfall Tactics" }, await wishes(0, 10));
            // The wishlist flag also shows on the game itself.
            Assert.True((await client.GetGame(1)).Data.IsInWishlist);
        }

        // G8, G10
        [Fact]
        public async Task SettingsChangePrivacyAndSharing()
        {
            const string account = "g8@test.example";
            GameStoreClient client = await fixture.LoggedInAsync(account);
            int userId = fixture.Store.FindUser(account).UserId;

            UserSettings settings = (await client.GetUserSettingsAsync(account)).Data;
            Assert.False(settings.IsEnableWishlistNotification);
            Assert.Equal(WishlistPrivacy.Public, settings.WishlistPrivacy);
            // While the wishlist is public, its share link ends with the user's ID.
            Assert.EndsWith("/" + userId, (await client.GetWishlistShareInfo()).Data.ShareUrl);

            settings.WishlistPrivacy = WishlistPrivacy.Private;
            settings.IsEnableWishlistNotification = true;
            settings.IsSignUpNewsletter = true;
            settings.Currency = "GBP";
            Success(await client.UpdateUserSettingsAsync(account, settings));

            UserSettings saved = (await client.GetUserSettingsAsync(account)).Data;
            Assert.Equal(WishlistPrivacy.Private, saved.WishlistPrivacy);
            Assert.True(saved.IsEnableWishlistNotification && saved.IsSignUpNewsletter);
            // The currency sent as "GBP" is stored in lower case.
            Assert.Equal("gbp", saved.Currency);
            // Once the wishlist is private, share info fails.
            Assert.Equal(GameStoreResponseStatuses.Failed, (await client.GetWishlistShareInfo()).Status);
        }

        // G9
        [Fact]
        public async Task WishlistImportFromAnotherPlatform()
        {
            const string account = "g9@test.example";
            GameStoreClient client = await fixture.LoggedInAsync(account);

            Success(await client.ImportWishlist("steam", account, "765611900001"));

            ImportWishlistStatus status = (await client.GetImportWishlistStatus("steam", account)).Data;
            // The status codes 1, 2 and 0 in this test are compared as plain numbers; the imported
            // list has one title the store does not carry.
            Assert.Equal(1, status.StatusCode);
            Assert.Equal(new[] { "A Game The Store Never Listed" }, status.UnavailableGameTittle);
            Game imported = (await client.GetGame(3)).Data;
            Assert.True(imported.IsInWishlist);
            // Game 3 came in through the import and records steam as its sync source.
            Assert.Equal(new[] { "steam" }, imported.WishlistSyncSources);

            Success(await client.SetGamePlatformSyncConfig("steam", GamePlatformSyncOptions.GameList, true));
            ImportItemStatus[] connected = (await client.GetImportWishlistConnectStatus(account)).Data.Status.ToArray();
            Assert.All(connected, s => Assert.True(s.IsConnect && s.PlatForm == "steam"));
            // Turning on GameList sync adds a second connected entry after the Wishlist one.
            Assert.Equal(new[] { "Wishlist", "GameList" }, connected.Select(s => s.SyncOption.ToString()));
            Assert.Single((await client.GetImportWishlistResult(account, GamePlatformSyncOptions.GameList)).Data.Items);

            // a wishlist the platform doesn't let the store read
            Success(await client.ImportWishlist("gog", account, "someone-private"));
            // A private wishlist on the other platform still accepts the import request but gives
            // status 2.
            Assert.Equal(2, (await client.GetImportWishlistStatus("gog", account)).Data.StatusCode);

            Success(await client.DisableImportWishlist("steam", account));
            // Disabling the steam import sets its status back to 0.
            Assert.Equal(0, (await client.GetImportWishlistStatus("steam", account)).Data.StatusCode);
        }

        // G11, G12
        [Fact]
        public async Task ReviewsAreListedRepliedToAndMarked()
        {
            GameStoreClient alice = await fixture.LoggedInAsync("alice@test.example");
            GameStoreClient bob = await fixture.LoggedInAsync("bob@test.example");
            // Only the ID is needed to say which game a comment belongs to.
            var game = new Game { ID = 3 };

            // ParentID -1 makes a top-level review; a reply instead names its parent review's ID.
            Comment aliceReview = (await alice.AddCommentAsync(new Comment { Game = game, ParentID = -1, Title = "Deep", Rating = 4, Content = "Long caves." }, "alice@test.example")).Data;
            Success(await bob.AddCommentAsync(new Comment { Game = game, ParentID = -1, Title = "Meh", Rating = 2, Content = "Too dark." }, "bob@test.example"));
            Comment reply = (await bob.AddCommentAsync(new Comment { Game = game, ParentID = aliceReview.ID, Content = "Agreed." }, "bob@test.example")).Data;
            aliceReview.Game = game;
            aliceReview.Rating = 5;
            // The review is updated from rating 4 to 5 before the ratings are read.
            Success(await alice.UpdateCommentAsync(aliceReview, "alice@test.example"));

            var reviews = (await bob.GetCommentsAsync(3, CommentTypes.Review, GameStoreParameters.CommentParentIDNone, "bob@test.example", 1, 10)).Data;
            Assert.Equal(2, reviews.Total);
            Assert.Equal(new[] { "Deep", "Meh" }, reviews.Items.Select(c => c.Title));
            Assert.Equal("alice", reviews.Items.First().User.NickName);
            // A comment with a parent is typed as a plain comment, not a review.
            Assert.Equal(CommentTypes.Comment, reply.Type);
            Assert.Equal(new[] { "Agreed." }, (await alice.GetCommentsAsync(3, CommentTypes.Comment, aliceReview.ID, "alice@test.example", 1, 10)).Data.Items.Select(c => c.Content));
            // One count per rating from 1 to 5: bob's 2 and alice's 5 give 0, 1, 0, 0, 1, so the
            // update replaced the 4 rather than adding to it.
            Assert.Equal(new[] { 0, 1, 0, 0, 1 }, (await alice.GetRatingsAsync(3)).Data.Select(r => r.Count));
            // Each account's own review for game 3 can be fetched directly.
            Assert.Equal(aliceReview.ID, (await alice.GetReviewAsync(3, "alice@test.example")).Data.ID);

            Success(await bob.MarkCommentUsefulAsync(aliceReview.ID, CommentUsefulMarks.Useful, "bob@test.example"));
            Success(await bob.MarkCommentInappropriateAsync(aliceReview.ID, true, "bob@test.example"));
            Comment seen = (await bob.GetCommentAsync(aliceReview.ID, "bob@test.example")).Data;
            Assert.Equal(CommentUsefulMarks.Useful, seen.UsefulMark);
            Assert.Equal(1, seen.UsefulMarkCount);
            Assert.True(seen.InappropriateMarked);
            // Marks belong to the viewer: bob sees his useful mark, while alice sees her own
            // review as unmarked.
            Assert.Equal(CommentUsefulMarks.Unmark, (await alice.GetCommentAsync(aliceReview.ID, "alice@test.example")).Data.UsefulMark);

            Success(await bob.MarkCommentUsefulAsync(aliceReview.ID, CommentUsefulMarks.Unmark, "bob@test.example"));
            // Unmarking takes the useful count back from 1 to 0.
            Assert.Equal(0, (await bob.GetCommentAsync(aliceReview.ID, "bob@test.example")).Data.UsefulMarkCount);
            // The author cannot mark her own review useful.
            Assert.Equal(GameStoreResponseStatuses.Failed, (await alice.MarkCommentUsefulAsync(aliceReview.ID, CommentUsefulMarks.Useful, "alice@test.example")).Status);
        }

        // G13, G14
        [Fact]
        public async Task CouponsAreClaimedOnceEachAndPromotionsFilterOwned()
        {
            GameStoreClient first = await fixture.LoggedInAsync("coupon1@test.example");
            GameStoreClient second = await fixture.LoggedInAsync("coupon2@test.example");
            GameStoreClient third = await fixture.LoggedInAsync("coupon3@test.example");

            // Coupon 501 has two codes in total, so the first claim leaves one.
            CouponResult code = (await first.GetCouponAsync(501, "coupon1@test.example")).Data;
            Assert.Equal("STAR-GOG-0001", code.CouponCode);
            Assert.Equal(1, code.RemainingCouponCount);
            Assert.Equal(48, code.CouponCloseTime);
            // Claiming again with the same account gives back the same code without using another.
            Assert.Equal("STAR-GOG-0001", (await first.GetCouponAsync(501, "coupon1@test.example")).Data.CouponCode);
            // The second account takes the last code, leaving 0.
            Assert.Equal(0, (await second.GetCouponAsync(501, "coupon2@test.example")).Data.RemainingCouponCount);
            // With no codes left the third account's claim fails.
            Assert.Equal(GameStoreResponseStatuses.Failed, (await third.GetCouponAsync(501, "coupon3@test.example")).Status);
            // a coupon that must be bought: the stand-in never sees a payment
            IGameStoreResponse<CouponResult> unpaid = await third.GetCouponAsync(502, "coupon3@test.example");
            Assert.Equal(GameStoreResponseStatuses.Failed, unpaid.Status);
            Assert.Null(unpaid.Data);

            // The claimed code is filled into the matching deal when that account reads the game.
            Assert.Equal("STAR-GOG-0001", (await first.GetGame(1)).Data.Deals.Single(d => d.CouponID == 501).CouponCode);
            // All three promotions are listed with no filter, but only the claimed one counts as
            // owned.
            Assert.Equal(3, (await first.GetAllPromotionsAsync(PromotionFilters.All)).Data.Count());
            IEnumerable<Game> owned = (await first.GetAllPromotionsAsync(PromotionFilters.Owned)).Data;
            Assert.Equal(new[] { "Starfall Tactics: code for GOG" }, owned.Select(g => g.PromotionTitle));
            Assert.Equal(OldCouponTypes.Normal, owned.Single().PromotionOldCouponType);
        }

        // G15
        [Fact]
        public async Task GiveawayComesWithItsDashboard()
        {
            const string account = "g15@test.example";
            GameStoreClient client = await fixture.LoggedInAsync(account);

            // The giveaway is found on the first page of ten in the category's games.
            Game giveaway = (await client.GetCategoryGamesAsync(2, "NewAndNoteworthy", account, 1, 10)).Data.Single(g => g.IsGiveaway);

            Assert.Equal("Free Orbit", giveaway.Name);
            Assert.Equal("https://www.store.example/giveaways/701", giveaway.GiveawayUrl);
            // The giveaway flag is set on its best deal as well as on the game.
            Assert.True(giveaway.BestDeal.IsGiveaway);
        }

        // G16
        [Fact]
        public async Task DealReportsAreStoredAndThrottled()
        {
            const string account = "g16@test.example";
            GameStoreClient client = await fixture.LoggedInAsync(account);
            var report = new DealSource { UserAccount = account, DealID = 101, Price = 12.5, SourceUrl = "https://buy.store.example/deal/101" };

            Success(await client.UpdateDealAsync(report));
            Success(await client.AddGameCoverFeedbackAsync(account, 1, GameCoverQualities.Bad, "blurry"));

            // The price report is stored with the deal ID as its Id and the price written as text.
            StoreReport stored = fixture.Store.Reports.Single(r => r.Account == account && r.Kind == "price");
            Assert.Equal(101, stored.Id);
            Assert.Equal("12.5", stored.Value);
            // The cover feedback for game 1 is stored as its own report, with the value "0".
            Assert.Equal("0", fixture.Store.Reports.Single(r => r.Account == account && r.Kind == "cover").Value);
            // The same report sent again at once is refused as too frequent.
            Assert.Equal(GameStoreResponseStatuses.TooOften, (await client.UpdateDealAsync(report)).Status);
            // A deal ID the store does not have is a parameter error.
            Assert.Equal(GameStoreResponseStatuses.ParameterError, (await client.UpdateDealAsync(new DealSource { UserAccount = account, DealID = 4242, Price = 1 })).Status);
        }

        // G17
        [Fact]
        public async Task NewestVersionIsRead()
        {
            // This call needs no login, so a plain client is enough.
            IGameStoreResponse<NewestVersionInfo> newest = await fixture.Client("g17@test.example").GetNewestVersionInfoAsync();

            Success(newest);
            // The version is parsed into all four parts.
            Assert.Equal(new Version(5, 3, 0, 120), newest.Data.Version);
            Assert.Equal("https://download.store.example/client/5.3.0.120/setup.exe", newest.Data.DownloadUrl.OriginalString);
        }
    }
}
