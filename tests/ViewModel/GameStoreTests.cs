/*
 * Drives the store's view models as a signed-in user against ShellFixture's server. It covers the
 * version check in front of the store page, the bundle price page, replying to a review, restoring
 * an edited review, and rating pages per game. Many view models load in the background, so tests
 * poll with Until rather than awaiting the view model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.Tests.Services.Shell;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Storage;
using Xunit;

namespace Ixtelin.Evnelia.Tests.ViewModel
{
    /// <summary>
    /// The store's view models over GameStoreClientEx against the stand-in store, as a signed-in user.
    /// </summary>
    [Collection("Shell")]
    public class GameStoreTests : IClassFixture<ShellFixture>
    {
        private readonly ShellFixture fixture;

        public GameStoreTests(ShellFixture fixture)
        {
            this.fixture = fixture;
            // Logging out first stops a session left by an earlier test from carrying into this
            // one.
            MainStorage.Instance.Logout();
        }

        private static async Task<AccountService> SignInAsync()
        {
            var accounts = new AccountService();
            // A new account for each call keeps reviews and replies from different tests apart.
            string account = ShellFixture.NewAccount();
            await accounts.CreateNewAccountAsync(account, "password-1");
            await accounts.LoginAsync(account, "password-1", false);
            return accounts;
        }

        private static async Task Until(Func<bool> condition)
        {
            // Polls up to 200 times at 50 ms, about ten seconds. It then asserts once more, so a
            // wait that times out fails here.
            for (int i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }

        // G17: the store page is entered through the version check; a client the store serves passes it
        [Fact]
        public async Task StorePageOpensBehindTheVersionCheck()
        {
            await SignInAsync();
            var navigation = new VMGameStoreNavigation();

            // Latest first yields the version check, not the page. Only after InitAsync succeeds
            // does GetNavigationTarget hand over VMLatest.
            var check = Assert.IsType<VMCheckVersion>(navigation.GetNewPage(GameStoreNavigationType.Latest));
            await check.InitAsync();

            Assert.Equal(VMCheckVersionStatuses.Success, check.Status);
            Assert.IsType<VMLatest>(check.GetNavigationTarget());
        }

        // G6
        [Fact]
        public async Task BundlePageListsTheBundlesDealsAndGames()
        {
            await SignInAsync();
            // the bundle as a store list hands it on, with its deals
            Game bundle = (await new GameStoreClient(fixture.Server.BaseAddress, "5_2", "5.2.0.100", "", "", "").GetGame(10)).Data;
            var vm = new VMBundlePrices(new GameStoreClientEx(ServiceLocator.AccountService));

            // Transform turns the fetched Game into the form a store list passes on. Initlize
            // starts a load that ends in the background, hence the wait for Games.
            vm.Initlize(GameStoreController.Transform(bundle));
            await Until(() => vm.Games != null);

            DealEx deal = Assert.Single(vm.Deals);
            Assert.Equal(GameDistributors.HumbleBundleStore, deal.SourceDeal.Distributor);
            Assert.True(deal.IsCheapest);
            // Sorting names in descending order makes the check independent of the order the view
            // model lists the games.
            Assert.Equal(new[] { "Starfall Tactics", "Kingdom Ledger" }, vm.Games.Select(g => g.SourceGame.Name).OrderByDescending(n => n));
        }

        // G12
        [Fact]
        public async Task SubmittedReplyShowsUnderItsReview()
        {
            var store = new GameStoreClientEx(await SignInAsync());
            var game = new Game { ID = 3, Name = "Cavern of Echoes" };
            // The review is stored through the client, and the stored review from its answer is
            // given to the item the reply is attached to.
            Comment review = (await store.AddCommentAsync(new Comment { Game = game, Type = CommentTypes.Review, Rating = 4, Content = "Dark and fine." })).Data;
            var item = new VMCommentsReviewItem(store) { Game = game, Review = review };

            item.ReplyCommand.Execute(null);
            // The reply form is opened as the main window's current modal; the cast fails if any
            // other kind of modal is on top.
            var reply = (VMReplyComment)ViewModelLocator.MainWindowVM.ModalWindowVM;
            reply.Content = "Agreed.";
            reply.SubmitCommand.Execute(null);
            // Submitting works in the background, so the wait covers both the reply showing up and
            // the modal closing.
            await Until(() => item.Comments.Count > 0 && !ViewModelLocator.MainWindowVM.ModalWindows.Contains(reply));

            Assert.Equal("Agreed.", item.Comments[0].Content);
            Assert.False(ViewModelLocator.MainWindowVM.ModalWindows.Contains(reply));
        }

        // G12
        [Fact]
        public async Task ReopenedReviewPageEditsTheSavedReview()
        {
            var store = new GameStoreClientEx(await SignInAsync());
            var game = new Game { ID = 5, Name = "Kingdom Ledger" };
            await store.AddCommentAsync(new Comment { Game = game, Type = CommentTypes.Review, Rating = 3, Title = "Ledger", Content = "Slow start." });
            var vm = new VMComments(new GameStoreClientEx(ServiceLocator.AccountService), new GameStoreClientEx(ServiceLocator.AccountService));

            vm.Game = game;
            // Setting Game starts the load; the saved review is only there once IsInitCompleted is
            // true.
            await Until(() => vm.IsInitCompleted);

            Assert.Equal(3, vm.Review.Rating);
            Assert.Equal("Slow start.", vm.Review.Content);
            vm.Review.Rating = 5;
            // RestoreReview throws away the unsaved rating change and brings back the saved
            // values.
            vm.RestoreReview();
            Assert.Equal(3, vm.Review.Rating);
            Assert.Equal("Slow start.", vm.Review.Content);
        }

        // G12: each game's page shows its own ratings and whether it has reviews
        [Fact]
        public async Task AnotherGamesReviewPageShowsItsOwnRatingsAndReviews()
        {
            var store = new GameStoreClientEx(await SignInAsync());
            var reviewed = new Game { ID = 9, Name = "Puzzle Parade" };
            await store.AddCommentAsync(new Comment { Game = reviewed, Type = CommentTypes.Review, Rating = 4, Title = "Neat", Content = "Clever." });
            var vm = new VMComments(new GameStoreClientEx(ServiceLocator.AccountService), new GameStoreClientEx(ServiceLocator.AccountService));
            // Waits both for init to finish and for a load status of Successed; it is reused after
            // each change of Game.
            Func<Task> loaded = () => Until(() => vm.IsInitCompleted && vm.LoadStatus == VMCommentLoadStatuses.Successed);

            vm.Game = new Game { ID = 12, Name = "Dust Arena" };
            await loaded();
            // Dust Arena has no reviews stored in this test, and NoReview reflects that.
            Assert.True(vm.NoReview);

            vm.Game = reviewed;
            await loaded();
            Assert.False(vm.NoReview);
            // The single review with rating 4 is counted once under score 4.
            Assert.Equal(1, vm.Ratings.Single(r => r.Score == 4).Count);

            // a game the store no longer lists: its ratings can't be had
            vm.Game = new Game { ID = 999, Name = "Gone Game" };
            // Only init completion is awaited here; the load status is not required to be
            // Successed.
            await Until(() => vm.IsInitCompleted);
            Assert.All(vm.Ratings, r => Assert.Equal(0, r.Count));
        }
    }
}
