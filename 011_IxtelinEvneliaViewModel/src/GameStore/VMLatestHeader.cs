/*
 * Backs the store header: one highlighted game, a list of featured entries and a list of ads, all
 * held in static collections that every instance shares and that are exposed only while the view
 * model is linked to the cache. New data from outside is merged into those collections in place
 * through SetFeatureGamesCache and SetAdsCache, so items already bound are updated rather than
 * replaced. Commands open a featured entry or an ad, either by handing a URL to OpenIE or, for a
 * game entry, through GoToDeals. The link, unlink and language-change hooks re-notify bindings so
 * views re-read the shared state.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    
    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.GameStore.Models;
    
    public class VMLatestHeader : VMLatestGameGroup
    {
        public const string GamePropertyName = "Game";
        public const string FeatureGamesPropertyName = "FeatureGames";
        public const string AdsPropertyName = "Ads";
        /// <summary>
        /// Static, so every header instance shares one selected game; the setter writes here even
        /// while unlinked, but the getter hides the value until linked.
        /// </summary>
        private static Game _game;
        /// <summary>
        /// Header games list, kept apart from the other groups' caches and handed out by
        /// GetGamesCache.
        /// </summary>
        private static ObservableCollection<Game> _gamesCache = new ObservableCollection<Game>();
        private static ObservableCollection<FeatureGame> _featureGamesCache = new ObservableCollection<FeatureGame>();
        private static ObservableCollection<Promotion> _adsCache = new ObservableCollection<Promotion>();

        /// <summary>
        /// Header: the game shown in the header.
        /// </summary>
        public Game Game
        {
            get { return IsLinkToCache ? _game : null; }
            set
            {
                // No change notification is raised when the same reference is assigned again,
                // including null over null.
                if (ReferenceEquals(_game, value))
                    return;

                _game = value;

                RaisePropertyChanged(GamePropertyName);
            }
        }
        
        /// <summary>
        /// header: featured games, shown in a small spaced rectangle.
        /// </summary>
        public ObservableCollection<FeatureGame> FeatureGames
        {
            get { return IsLinkToCache ? _featureGamesCache : null; }
        }

        /// <summary>
        /// header: ads, shown in a rotating board.
        /// </summary>
        public ObservableCollection<Promotion> Ads
        {
            get { return IsLinkToCache ? _adsCache : null; }
        }

        /// <summary>
        /// Always true for this group; the other groups shown do not override it.
        /// </summary>
        public override bool IsHeader
        {
            get { return true; }
        }

        #region "Commands"
        #region Open FeatureGame link
        private RelayCommand<FeatureGame> _openFeatureGameLinkCommand;
        public ICommand OpenFeatureGameLinkCommand
        {
            get
            {
                // Created on first access and reused afterwards, so each instance gives bindings
                // the same command object.
                return _openFeatureGameLinkCommand ??
                    (_openFeatureGameLinkCommand = new RelayCommand<FeatureGame>(OpenFeatureGameLink, CanOpenFeatureGameLink));
            }
        }

        /// <summary>
        /// A URL entry needs an absolute http or https link and a game entry needs a game; null and
        /// any other type return false, which disables the command.
        /// </summary>
        public bool CanOpenFeatureGameLink(FeatureGame fg)
        {
            if (fg == null)
                return false;

            if (fg.Type == FeatureTypes.URL)
            {
                return IsWebUri(fg.LinkUri);
            }
            else if (fg.Type == FeatureTypes.Game)
                return fg.Game != null;

            return false;
        }

        public void OpenFeatureGameLink(FeatureGame fg)
        {
            // Repeats the CanOpenFeatureGameLink check, so a direct call with an entry that cannot
            // be opened does nothing.
            if (!CanOpenFeatureGameLink(fg))
                return;

            if (fg.Type == FeatureTypes.URL)
            {
                // AbsoluteUri gives the escaped absolute form of the link that IsWebUri has
                // already accepted.
                OpenIE(fg.LinkUri.AbsoluteUri);
            }
            else if (fg.Type == FeatureTypes.Game)
            {
                if (fg.Game != null)
                    GoToDeals(fg.Game);
                else
                    PrintLog("[GameStore] Latest: FeatureGame.Type is Game, but the FeatureGame.Game property is null");
            }
        }
        #endregion
        
        #region Open Ad
        private RelayCommand<Promotion> _openAdCommand;
        public ICommand OpenAdCommand
        {
            get
            {
                return _openAdCommand ??
                    (_openAdCommand = new RelayCommand<Promotion>(
                        this.OpenAd, CanOpenAd));
            }
        }

        /// <summary>
        /// An ad can be opened only when it has a link that IsWebUri accepts.
        /// </summary>
        public bool CanOpenAd(Promotion ad)
        {
            return ad != null &&
                IsWebUri(ad.LinkUrl);
        }

        /// <summary>
        /// Accepts only absolute URIs whose scheme is http or https, compared without regard to
        /// case; null, relative URIs and other schemes such as file or mailto return false.
        /// </summary>
        private static bool IsWebUri(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri &&
                (string.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase));
        }

        public void OpenAd(Promotion ad)
        {
            if (!CanOpenAd(ad))
                return;

            // OriginalString keeps the URL as the ad supplied it, so the query-string checks below
            // work on that same text.
            string url = ad.LinkUrl.OriginalString;
            // For an SSO ad with a current user who has an email address, the address is UTF-8
            // encoded, Base64 encoded, URL-escaped and appended as an account query parameter;
            // otherwise the URL is opened unchanged.
            if (ad.PromotionType == PromotionTypes.SSO)
            {
                var user = Ixtelin.Emily.Common.Singleton<Ixtelin.Storage.MainStorage>.Instance.CurrentUser;
                if (user != null && !string.IsNullOrEmpty(user.EMailAddress))
                {
                    var email_bytes = System.Text.Encoding.UTF8.GetBytes(user.EMailAddress);
                    var encoded = Uri.EscapeDataString(Convert.ToBase64String(email_bytes));
                    var account_param = string.Format("account={0}", encoded);;
                    // Chooses the separator: a URL that already ends in ? gets the parameter
                    // directly, one with a query such as ?x=1 gets &account=… and one without ?
                    // gets ?account=….
                    if (url.Contains('?'))
                    {
                        if (url.LastIndexOf('?') == url.Length - 1)
                            url += account_param;  // there is already '?'
                        else
                            url += string.Format("&{0}", account_param);
                    }
                    else
                    {
                        url += string.Format("?{0}", account_param);
                    }
                }
            }

            OpenIE(url);
        }
        #endregion
        #endregion
        
        #region Cache
        /// <summary>
        /// Merges instead of replacing, so items already bound in the view keep their identity; a
        /// null argument clears the list.
        /// </summary>
        public void SetFeatureGamesCache(System.Collections.Generic.IEnumerable<FeatureGame> newGames)
        {
            MergeFeatureGameList(_featureGamesCache, newGames);
        }

        public void SetAdsCache(System.Collections.Generic.IEnumerable<Promotion> newPromotions)
        {
            MergePromotionList(_adsCache, newPromotions);
        }
        
        /// <summary>
        /// The header game is not counted; only the base games cache and the two header lists
        /// decide.
        /// </summary>
        public override bool HasCache()
        {
            return base.HasCache() || _featureGamesCache.Any() || _adsCache.Any();
        }
        
        public override void ClearCache()
        {
            base.ClearCache();
            
            _featureGamesCache.Clear();
            _adsCache.Clear();
            // Assigned through the setter so bindings are told the game is gone.
            Game = null;
        }
        
        public override ObservableCollection<Game> GetGamesCache()
        {
            return _gamesCache;
        }
        
        public override void SetGamesCache(System.Collections.Generic.IEnumerable<Game> games)
        {
            base.SetGamesCache(games);
        }
        #endregion

        /// <summary>
        /// The header getters return null while unlinked, so all three properties are announced
        /// again after linking or unlinking, which makes bindings fetch the shared data or drop it.
        /// </summary>
        public override void OnLinkToCache()
        {
            base.OnLinkToCache();
            
            RaisePropertyChanged(GamePropertyName);
            RaisePropertyChanged(FeatureGamesPropertyName);
            RaisePropertyChanged(AdsPropertyName);
        }

        public override void OnUnlinkToCache()
        {
            base.OnUnlinkToCache();
            
            RaisePropertyChanged(GamePropertyName);
            RaisePropertyChanged(FeatureGamesPropertyName);
            RaisePropertyChanged(AdsPropertyName);
        }
        
        /// <summary>
        /// Invalidates each listed game and its best deal, then the header game and its best deal;
        /// the lists, the game and any missing deal are null-checked first.
        /// </summary>
        public override void RaiseOnLanguageChanged()
        {
            if (this.Games != null)
            {
                foreach (var game in this.Games)
                {
                    game.InvalidateProperty(string.Empty);
                    if (game.BestDeal != null)
                        game.BestDeal.InvalidateProperty(string.Empty);
                }
            }
            
            if (this.Game != null)
            {
                this.Game.InvalidateProperty(string.Empty);
                if (this.Game.BestDeal != null)
                    this.Game.BestDeal.InvalidateProperty(string.Empty);
            }
        }
        
        
        #region Helpers
        /// <summary>
        /// Walks the new list by index. Past the end of the old list it appends; where the old item
        /// at that index matches by IsFeatureGameEquals, it copies the new data into the old
        /// object; otherwise it inserts the new item there and shifts the old one down. Anything
        /// beyond the new list's length is then trimmed. Example: old [A,B,C] and new [A,D,B] give
        /// copy A, insert D to make [A,D,B,C], copy B, then trim C to leave [A,D,B].
        /// </summary>
        private static void MergeFeatureGameList(ObservableCollection<FeatureGame> oldGames, System.Collections.Generic.IEnumerable<FeatureGame> newGames)
        {
            //// if new list is null, clear cache
            if (newGames == null)
            {
                oldGames.Clear();
                return;
            }

            // Starting at -1 means an empty new list leaves i at -1, so the trim loop removes
            // every old item.
            int i = -1;
            foreach (var newG in newGames)
            {
                i++;
                
                // merge it
                if (oldGames.Count <= i)
                {
                    oldGames.Add(newG);
                    continue;
                }

                var oldG = oldGames[i];
                if (IsFeatureGameEquals(oldG, newG))
                {
                    // copy data
                    newG.CopyTo(oldG);
                }
                else
                {
                    // insert it
                    oldGames.Insert(i, newG);
                }
            }

            // delete remaining games
            while (oldGames.Count > i + 1)
            {
                // ready to remove
                oldGames.RemoveAt(oldGames.Count - 1);
            }
        }

        /// <summary>
        /// Same index walk as MergeFeatureGameList, except that two promotions count as the same
        /// item when their LinkUrl values are equal, which includes both being null.
        /// </summary>
        private static void MergePromotionList(ObservableCollection<Promotion> oldPromotions, System.Collections.Generic.IEnumerable<Promotion> newPromotions)
        {
            //// if new list is null, clear cache
            if (newPromotions == null)
            {
                oldPromotions.Clear();
                return;
            }

            int i = -1;
            foreach (var newP in newPromotions)
            {
                i++;
                
                // merge it
                if (oldPromotions.Count <= i)
                {
                    oldPromotions.Add(newP);
                    continue;
                }

                var oldP = oldPromotions[i];
                if (object.Equals(newP.LinkUrl, oldP.LinkUrl))
                {
                    // copy data
                    newP.CopyTo(oldP);
                }
                else
                {
                    // insert it
                    oldPromotions.Insert(i, newP);
                }
            }

            // delete remaining promotions
            while (oldPromotions.Count > i + 1)
            {
                // ready to remove
                oldPromotions.RemoveAt(oldPromotions.Count - 1);
            }
        }
        
        /// <summary>
        /// Entries of different types never match. Game entries match on Game.ID, and two missing
        /// games count as equal. Every other type matches on LinkUri.
        /// </summary>
        private static bool IsFeatureGameEquals(FeatureGame left, FeatureGame right)
        {
            if (left.Type != right.Type)
                return false;

            if (left.Type == FeatureTypes.Game)
            {
                if (left.Game == null && right.Game == null)
                    return true;

                if (left.Game == null || right.Game == null)
                    return false;

                return left.Game.ID == right.Game.ID;
            }
            else
            {
                return object.Equals(left.LinkUri, right.LinkUri);
            }
        }
        #endregion

        /// <summary>
        /// Passes the URL to Process.Start so the system's registered handler opens it; any
        /// exception is logged and swallowed, so no exception leaves this method.
        /// </summary>
        private void OpenIE(string url)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception e)
            {
                PrintLog(string.Format("[GameStore] open IE failed, message: {0}", e));
            }
        }
    }
}
