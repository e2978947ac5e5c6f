/*
 * Records user actions on deals as typed events in ten in-memory lists and writes each non-empty
 * list to its own Avro file in Directory through the capture service. Every public action appends
 * an event stamped with the current UTC time and then rewrites all non-empty lists. The lists are
 * not cleared here, so each write passes everything gathered so far. Comments keep one entry per
 * game name. Recommended and related-game clicks keep one entry per game id and click type. Every
 * other event is appended, even when it repeats an earlier one.
 */
namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    using Model.BigData;
    using Model.BigData.Interfaces;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::System.Collections.Generic;
    using global::System.IO;
    using Ixtelin.DCS;

    internal class DealsDetectModule : BaseDetectModule, IDealsDetectModule
    {
        /// <summary>
        /// Each file name is combined with Directory at write time, so changing the directory
        /// through Initlize redirects every later write.
        /// </summary>
        private const string DealsSettingDataFilePath = "DealsSetting.avro";
        private const string DealsSearchDataFilePath = "DealsSearch.avro";
        private const string DealsAddCommentDataFilePath = "DealsAddComment.avro";
        private const string DealsComparePriceDataFilePath = "DealsComparePrice.avro";
        private const string DealsFeedbackDataFilePath = "DealsFeedback.avro";
        private const string DealsNavigateToBuyPageDataFilePath = "DealsNavigateToBuyPage.avro";
        private const string DealsShareDataFilePath = "DealsShare.avro";
        private const string DealsWishlistDataFilePath = "DealsWishlist.avro";
        private const string DealsRecommendedDataFilePath = "DealsRecommended.avro";
        private const string DealsRelatedGamesDataFilePath = "DealsRelatedGames.avro";

        /// <summary>
        /// Each list is written to its own file, so adding a new event kind means adding a list, a
        /// file name and a block in SerializeAvroDataToFileAync.
        /// </summary>
        private IList<DealsSetting> _settings = new List<DealsSetting>();
        private IList<DealsSearch> _searchs = new List<DealsSearch>();
        private IList<DealsAddComment> _addComments = new List<DealsAddComment>();
        private IList<DealsComparePrice> _comparePrices = new List<DealsComparePrice>();
        private IList<DealsFeedback> _feedbacks = new List<DealsFeedback>();
        private IList<DealsNavigateToBuyPage> _navigateToBuyPages = new List<DealsNavigateToBuyPage>();
        private IList<DealsShare> _shares = new List<DealsShare>();
        private IList<DealsWishlist> _wishlists = new List<DealsWishlist>();
        private IList<DealsRecommended> _recommended = new List<DealsRecommended>();
        private IList<DealsRelatedGames> _relatedGames = new List<DealsRelatedGames>();

        /// <summary>
        /// The paths are built on every call, but only lists that hold at least one event produce a
        /// write task. An empty list leaves its file untouched.
        /// </summary>
        public override Task SerializeAvroDataToFileAync()
        {
            var settingFilePath = Path.Combine(Directory, DealsSettingDataFilePath);
            var searchFilePath = Path.Combine(Directory, DealsSearchDataFilePath);
            var addCommentFilePath = Path.Combine(Directory, DealsAddCommentDataFilePath);
            var comparePriceFilePath = Path.Combine(Directory, DealsComparePriceDataFilePath);
            var feedbackFilePath = Path.Combine(Directory, DealsFeedbackDataFilePath);
            var navToBuyFilePath = Path.Combine(Directory, DealsNavigateToBuyPageDataFilePath);
            var shareFilePath = Path.Combine(Directory, DealsShareDataFilePath);
            var wishlistFilePath = Path.Combine(Directory, DealsWishlistDataFilePath);
            var recommendedFilePath = Path.Combine(Directory, DealsRecommendedDataFilePath);
            var relatedGamesFilePath = Path.Combine(Directory, DealsRelatedGamesDataFilePath);

            var tasks = new List<Task>();
            if (_settings.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_settings, DCSService.Metas, settingFilePath));
            }

            if (_searchs.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_searchs, DCSService.Metas, searchFilePath));
            }

            if (_addComments.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_addComments, DCSService.Metas, addCommentFilePath));
            }

            if (_comparePrices.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_comparePrices, DCSService.Metas, comparePriceFilePath));
            }

            if (_feedbacks.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_feedbacks, DCSService.Metas, feedbackFilePath));
            }

            if (_navigateToBuyPages.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_navigateToBuyPages, DCSService.Metas, navToBuyFilePath));
            }

            if (_shares.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_shares, DCSService.Metas, shareFilePath));
            }

            if (_wishlists.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_wishlists, DCSService.Metas, wishlistFilePath));
            }

            if (_recommended.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_recommended, DCSService.Metas, recommendedFilePath));
            }

            if (_relatedGames.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_relatedGames, DCSService.Metas, relatedGamesFilePath));
            }

            // All pending writes run at once through WhenAll, so a failure in any of them faults
            // the returned task. When every list is empty, an already completed task is returned.
            if (tasks.Count > 0)
            {
                return Task.WhenAll(tasks);
            }

            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Like the other actions, this is async void, so callers cannot await the write. Failures
        /// are caught and logged inside TrySerializeAvroDataToFileAync.
        /// </summary>
        public async void InitSetting(bool isNotifyWishlistGame)
        {
            // Init and Changed events share the settings list and are told apart only by
            // ActionType.
            _settings.Add(new DealsSetting()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                ActionType = DealsSettingActionTypes.Init,
                IsEnableWishlistNotification = isNotifyWishlistGame
            });

            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Every search is kept, including repeats of the same key.
        /// </summary>
        public async void Search(string key)
        {
            _searchs.Add(new DealsSearch()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                Key = key
            });

            await TrySerializeAvroDataToFileAync();
        }

        public async void ChangeSetting(bool isNotifyWishlistGame)
        {
            _settings.Add(new DealsSetting()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                ActionType = DealsSettingActionTypes.Changed,
                IsEnableWishlistNotification = isNotifyWishlistGame
            });

            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// A second comment on the same game replaces the first. After ("X", 4) and then ("X", 5),
        /// the list holds a single entry for "X" with grade 5 and the later timestamp.
        /// </summary>
        public async void AddComment(string gameName, double grade)
        {
            // Only the first match is removed. Because this method never lets two entries share a
            // game name, at most one can exist.
            var item = _addComments.FirstOrDefault(m => m.GameName == gameName);
            if (item != null)
            {
                _addComments.Remove(item);
            }

            _addComments.Add(new DealsAddComment()
            {
                GameName = gameName,
                Grade = grade,
                Timestamp = DCSFormater.GetUtcNow()
            });

            await TrySerializeAvroDataToFileAync();
        }

        public async void ComparePrice(string gameName)
        {
            _comparePrices.Add(new DealsComparePrice()
            {
                GameName = gameName,
                Timestamp = DCSFormater.GetUtcNow()
            });

            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Cover and price feedback go to the same list and file and differ only in
        /// DealsFeedbackType.
        /// </summary>
        public async void FeedbackCover(string gameName)
        {
            _feedbacks.Add(new DealsFeedback()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameName = gameName,
                DealsFeedbackType = DealsFeedbackTypes.Cover
            });

            await TrySerializeAvroDataToFileAync();
        }

        public async void FeedbackPrice(string gameName)
        {
            _feedbacks.Add(new DealsFeedback()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameName = gameName,
                DealsFeedbackType = DealsFeedbackTypes.Price
            });

            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Each visit to a buy page is kept with its distributor and URL, even when it repeats an
        /// earlier visit.
        /// </summary>
        public async void NavigateToBuyPage(string gameName, string distributor, string url)
        {
            _navigateToBuyPages.Add(new DealsNavigateToBuyPage()
            {
                Distributor = distributor,
                GameName = gameName,
                Timestamp = DCSFormater.GetUtcNow(),
                Url = url
            });

            await TrySerializeAvroDataToFileAync();
        }

        public async void Share(string gameName, SharingSocialNetworks socialNetwork)
        {
            _shares.Add(new DealsShare()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameName = gameName,
                SocialNetwork = socialNetwork
            });

            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Adds and removals are stored as separate events in one list, so the current wishlist is
        /// not held here. Only the history of actions is kept.
        /// </summary>
        public async void AddToWishlist(string gameName)
        {
            _wishlists.Add(new DealsWishlist()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameName = gameName,
                ActionType = DealsWishlistActionTypes.Add
            });

            await TrySerializeAvroDataToFileAync();
        }

        public async void RemoveFromWishlist(string gameName)
        {
            _wishlists.Add(new DealsWishlist()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameName = gameName,
                ActionType = DealsWishlistActionTypes.Remove
            });

            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// The key for de-duplication is the pair of game id and click type. Clicks of different
        /// types on game 7 each keep an entry, while a repeat of the same type replaces the older
        /// one with a fresh timestamp and name.
        /// </summary>
        public async void RecommendedGamesClick(int gameId, string gameName, DealsGameClickTypes type)
        {
            var item = _recommended.FirstOrDefault(m => m.GameId == gameId && m.ActionType == type);
            if (item != null)
            {
                _recommended.Remove(item);
            }

            _recommended.Add(new DealsRecommended()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameId = gameId,
                GameName = gameName,
                ActionType = type
            });

            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// This uses the same one-entry-per-(gameId, type) rule as recommended clicks, but writes
        /// to a separate list and file.
        /// </summary>
        public async void RelatedGamesClick(int gameId, string gameName, DealsGameClickTypes type)
        {
            var item = _relatedGames.FirstOrDefault(m => m.GameId == gameId && m.ActionType == type);
            if (item != null)
            {
                _relatedGames.Remove(item);
            }

            _relatedGames.Add(new DealsRelatedGames()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameId = gameId,
                GameName = gameName,
                ActionType = type
            });

            await TrySerializeAvroDataToFileAync();
        }
    }
}
