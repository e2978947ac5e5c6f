/*
 * A view model that pages through the games of one category, appending each fetched page to the
 * inherited Games collection. A load runs in a fixed order: check offline status, compute the next
 * page number, and set the loading flags. GetGames then refreshes the server time and fetches that
 * page. CurrentPage advances only when the page returned games. The title comes from the
 * category's per-language titles, chosen by the user's configured language and falling back to the
 * category's own Title. A language-change message recomputes it and invalidates every loaded game.
 * Share commands open the category's SourceUrl in a browser or copy it to the clipboard, logging
 * any failure.
 */
using Ninject;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMLatestGames : VMAllGames
    {
        /// <summary>
        /// Fixed at construction; supplies the ID, name, titles and share URL used throughout.
        /// </summary>
        private Category _category;
        public VMLatestGames(Category category)
        {
            // Passed as the page size to GetCategoryGamesAsync.
            this.pageSize = 20;
            // The server and category are assigned before RefreshTitle and RefreshGameList run,
            // because RefreshTitle reads _category.
            this.server = KernelLoader.Kernel.Get<IGameStoreClientEx>();
            _category = category;
            RefreshTitle();
            RefreshGameList();
            Messenger.Default.Register<NotificationMessage<LanguageType>>(this, OnLanguageChanged);
        }

        public const string TitlePropertyName = "Title";
        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                // Skipping equal values avoids a redundant PropertyChanged when RefreshTitle
                // reassigns the same title.
                if (_title == value) return;
                _title = value;
                this.RaisePropertyChanged(TitlePropertyName);
            }
        }

        public override RelayCommand LoadNextPageCommand
        {
            // Created once and cached in the inherited loadNextPageCommand field, bound to this
            // class's execute and can-execute overrides.
            get { return loadNextPageCommand ?? (loadNextPageCommand = new RelayCommand(ExecuteLoadNextPageCommand, CanExecuteLoadNextPageCommand)); }
        }

        protected override async void ExecuteLoadNextPageCommand()
        {
            // When offline, only the error key is set and shown; the page counter and collection
            // are left untouched.
            if (GameStoreController.CheckIsOffline())
            {
                this.ErrorMessage = "VR_FailedToInitialize";
                this.IsShowErrMessage = true;
                return;
            }

            // A negative CurrentPage means nothing has been loaded yet, so it is normalised to 0
            // and the first request asks for page 1.
            var isFirstLoad = this.CurrentPage < 0;
            if (isFirstLoad)
            {
                this.CurrentPage = 0;
            }

            // For example, CurrentPage -1 becomes 0, so tempPage is 1 and the full loading state
            // is used; CurrentPage 2 gives tempPage 3 and the load-next state.
            var tempPage = this.CurrentPage + 1;

            // Filtering is disabled for the whole fetch and re-enabled once results are merged.
            this.IsEnableFilter = false;
            if (tempPage <= 1)
                await this.SetLoading(true);
            else
                await this.SetLoadingNext(true);
            var currentPageData = await GetGames(tempPage);
            // Created lazily so that pages can be appended with Add.
            if (this.Games == null)
            {
                this.Games = new ObservableCollection<GameEx>();
            }
            if (currentPageData != null)
            {
                foreach (var g in currentPageData)
                {
                    this.Games.Add(g);
                }
            }
            // Lets bound controls re-query CanExecuteLoadNextPageCommand, which depends on the
            // loading flags.
            if (loadNextPageCommand != null)
            {
                loadNextPageCommand.RaiseCanExecuteChanged();
            }
            if (tempPage <= 1)
                await this.SetLoading(false);
            else
                await this.SetLoadingNext(false);
            // An empty or failed page sets the no-games key only when nothing is loaded and
            // GetGames has not already set an error.
            if (currentPageData == null || currentPageData.Count() == 0)
            {
                if (this.Games.Count == 0 && string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = "GameStore_NoGamesTitle";
                }
            }

            this.IsEnableFilter = true;
            if (!string.IsNullOrEmpty(this.ErrorMessage)) IsShowErrMessage = true;
            // If the page was empty or failed, the counter stays put and the next call requests
            // the same page. For example, CurrentPage 1 with an empty page 2 stays 1.
            if (currentPageData != null && currentPageData.Count() > 0) this.CurrentPage = this.CurrentPage + 1;
        }

        /// <summary>
        /// startCount receives the page number, not an item offset. Returns null on failure and a
        /// list of transformed games otherwise.
        /// </summary>
        private async Task<IEnumerable<GameEx>> GetGames(int startCount)
        {
            // Only hides the error display; ErrorMessage itself is not cleared here.
            IsShowErrMessage = false;

            // Pre-created so that a thrown exception can be recorded as an Exception status and
            // passed through HandleResponse like a server-side failure.
            IGameStoreResponse<DateTime> tempServerTime = new GameStoreResponse<DateTime>();
            try
            {
                tempServerTime = await this.server.UpdateServerTimeAsync(true);
            }
            catch (Exception e)
            {
                tempServerTime.Description = e.ToString();
                tempServerTime.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [LatestGames] [UpdateServerTimeAsync] failed.\r\n{0}", e), isDebug: true);
            }

            // HandleResponse returns true on failure, so the server time is stored only on
            // success; a failed time update does not stop the game fetch.
            if (!GameStoreController.HandleResponse(tempServerTime, "UpdateServerTime失败"))
            {
                this.CurrentServerTime = tempServerTime.Data;
            }

            IGameStoreResponse<IEnumerable<Game>> tempGames = new GameStoreResponse<IEnumerable<Game>>();
            try
            {
                tempGames = await this.server.GetCategoryGamesAsync(_category.ID, _category.Name, startCount, pageSize);
            }
            catch (Exception e)
            {
                tempGames.Description = e.ToString();
                tempGames.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [LatestGames] [GetCategoryGamesAsync] failed.\r\n{0}", e), isDebug: true);
            }

            // On failure, the error key is derived from the status and already-shown games are
            // cleared. The null return also keeps the caller from advancing the page.
            if (GameStoreController.HandleResponse(tempGames, "GetLatestGames失败"))
            {
                this.ErrorMessage = GameStoreController.GetErrorMessageKey(tempGames.Status);
                if (this.Games != null) this.Games.Clear();
                return null;
            }

            var result = new List<GameEx>();
            // Each Game is converted to a GameEx, preserving server order.
            foreach (var game in tempGames.Data)
            {
                result.Add(GameStoreController.Transform(game));
            }
            return result;
        }

        protected override bool CanExecuteLoadNextPageCommand()
        {
            // Blocks overlapping loads and any load until all four filter selections are non-null.
            return !IsLoading && !IsLoadingNext && SelectedDistributor != null && SelectedGenres != null && SelectedSort != null && SelectedView != null;
        }

        #region Social Share Command

        private RelayCommand facebookShareCommand;
        /// <summary>
        /// Gets FacebookShareCommand.
        /// </summary>
        public RelayCommand FacebookShareCommand
        {
            get { return facebookShareCommand ?? (facebookShareCommand = new RelayCommand(ExecuteFacebookShareCommand, CanExecuteFacebookShareCommand)); }
        }

        /// <summary>
        /// Method to invoke when the FacebookShareCommand command is executed.
        /// </summary>
        protected virtual void ExecuteFacebookShareCommand()
        {
            // The category's SourceUrl goes into the u query parameter. Process.Start hands the
            // URL to the system's default handler, and a failure is logged rather than rethrown.
            string url = string.Format("https://www.facebook.com/sharer.php?u={0}", _category.SourceUrl);
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog("Open Browser Failed " + e, isDebug: true);
            }
        }

        /// <summary>
        /// Method to check whether the FacebookShareCommand command can be executed.
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanExecuteFacebookShareCommand()
        {
            return true;
        }

        private RelayCommand twitterShareCommand;
        /// <summary>
        /// Gets TwitterShareCommand.
        /// </summary>
        public RelayCommand TwitterShareCommand
        {
            get { return twitterShareCommand ?? (twitterShareCommand = new RelayCommand(ExecuteTwitterShareCommand, CanExecuteTwitterShareCommand)); }
        }

        /// <summary>
        /// Method to invoke when the TwitterShareCommand command is executed.
        /// </summary>
        protected virtual void ExecuteTwitterShareCommand()
        {
            // The text parameter is always empty, so only the URL is prefilled.
            string str = string.Empty;
            string url = string.Format("https://twitter.com/intent/tweet?url={0}&text={1}", this._category.SourceUrl, str);
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog("Open Browser Failed " + e, isDebug: true);
            }
        }

        /// <summary>
        /// Method to check whether the TwitterShareCommand command can be executed.
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanExecuteTwitterShareCommand()
        {
            return true;
        }

        private RelayCommand copyLinkCommand;
        /// <summary>
        /// Gets CopyLinkCommand.
        /// </summary>
        public RelayCommand CopyLinkCommand
        {
            get { return copyLinkCommand ?? (copyLinkCommand = new RelayCommand(ExecuteCopyLinkCommand, CanExecuteCopyLinkCommand)); }
        }

        private void ExecuteCopyLinkCommand()
        {
            try
            {
                // Clipboard access can throw, for example when the clipboard is held open
                // elsewhere; the error is logged and swallowed.
                Clipboard.SetText(_category.SourceUrl);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog("Clipboard.SetText Failed " + e, isDebug: true);
            }
        }

        private bool CanExecuteCopyLinkCommand()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Recomputes the title, then invalidates loaded games one by one with an empty property
        /// name; nothing is refetched from the server.
        /// </summary>
        private void OnLanguageChanged(NotificationMessage<LanguageType> obj)
        {
            this.RefreshTitle();
            if (this.games != null)
            {
                foreach (var item in games)
                {
                    item.InvalidateProperty(string.Empty);
                }
            }
        }

        private void RefreshTitle()
        {
            // The cast result is used without a null check, so a UserConfig entry must already be
            // present in the repository.
            UserConfig uc = DataRepository.Default["UserConfig"] as UserConfig;
            // The enum name is lowercased and underscores become hyphens, so a value named Zh_Tw
            // yields "zh-tw". That string is compared against each key lowercased, making the
            // match case-insensitive.
            var curLanguage = uc.Language.ToString().ToLower().Replace('_', '-');
            var cat = this._category;
            if (cat.Languages != null)
            {
                var key = cat.Languages.Keys.FirstOrDefault(p => p.ToLower() == curLanguage);
                if (!string.IsNullOrEmpty(key))
                {
                    this.Title = cat.Languages[key];
                }
            }
            // Falls back to the category's default Title when no language key matched or the
            // matched title was empty.
            if (string.IsNullOrEmpty(this._title))
            {
                this.Title = cat.Title;
            }
        }
    }
}
