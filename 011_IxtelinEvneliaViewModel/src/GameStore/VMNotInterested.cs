/*
 * A VMRecommended variant that lists games flagged as not interested. The constructor sets
 * IsNotInterested and registers a handler with NotInstalledGameService, and Cleanup removes it.
 * When the service reports removed not-installed games, the handler moves to the UI dispatcher and
 * drops matching entries from Games. GetRawData, the base class's loader hook, refreshes the
 * server time and then queries GetRecommendedGamesAsync with the current filter selections.
 * Service failures come back as Failed responses instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.Games;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMNotInterested : VMRecommended
    {
        public VMNotInterested(IGameStoreClientEx server)
            : base(server)
        {
            // This registration is paired with the removal in Cleanup.
            NotInstalledGameService.Default.AddWeakNotInstalledGamesRemovedHandler(UninstalledGameService_UninstalledGamesRemoved);
            IsNotInterested = true;
        }

        public override void Cleanup()
        {
            base.Cleanup();

            NotInstalledGameService.Default.RemoveWeakNotInstalledGamesRemovedHandler(UninstalledGameService_UninstalledGamesRemoved);
        }

        private void UninstalledGameService_UninstalledGamesRemoved(object sender, NotInstalledGamesArgs e)
        {
            // execute on main thread
            DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() =>
            {
                // BeginInvoke queues this work, so Games is read when it runs on the UI thread,
                // not when the event fired.
                var games = Games;

                if (games == null || games.Count == 0)
                    return;

                // Each removed game is matched by SourceGame.ID with a linear scan that stops at
                // the first hit, so a duplicate entry stays in the list.
                foreach (var removed in e.Games)
                {
                    GameEx item = null;
                    foreach (var game in games)
                    {
                        if (game.SourceGame.ID == removed.ID)
                        {
                            item = game;
                            break;
                        }
                    }

                    if (item != null)
                    {
                        // Games the user already owns, or whose IsInterested is false, are kept
                        // even when reported as removed.
                        if (!item.SourceGame.IsAlreadyOwn && item.SourceGame.IsInterested)
                        {
                            // Removal happens after the inner loop has exited, so the collection
                            // is not changed while it is being enumerated.
                            games.Remove(item);
                        }
                    }
                }
            }));
        }

        protected async override Task<IGameStoreResponse<IEnumerable<Game>>> GetRawData(int startIndex, int? gameId)
        {
            // Error state from an earlier load is cleared before every fetch.
            IsShowErrMessage = false;
            ErrorMessage = null;
            

            IGameStoreResponse<DateTime> tempServerTime = new GameStoreResponse<DateTime>();
            try
            {
                tempServerTime = await server.UpdateServerTimeAsync(true);
            }
            catch (Exception ex)
            {
                tempServerTime.Description = ex.ToString();
                tempServerTime.Status = GameStoreResponseStatuses.Failed;
                UtilityHelper.PrintLog(string.Format("[Deals] [NotInterested] [UpdateServerTimeAsync] failed.{0}{1}", Environment.NewLine, ex), isOnlyDebug: true);
            }
            // CurrentServerTime is updated only when HandleResponse returns false. Otherwise the
            // previous value stays, and the game query still runs.
            if (!GameStoreController.HandleResponse(tempServerTime, "UpdateServerTime失败", false))
            {
                CurrentServerTime = tempServerTime.Data;
            }

            // Each selected key is parsed by name. Enum.Parse throws on an unknown name, and this
            // is outside any try, so the exception reaches the caller.
            var selectedGenres = SelectedGenres.Select(m => (GameGenres)Enum.Parse(typeof(GameGenres), m.Key)).ToArray();
            var selectedDistributor = SelectedDistributor.Select(m => (GameDistributors)Enum.Parse(typeof(GameDistributors), m.Key)).ToArray();
            var selectedType = SelectedTypes.Select(m => (GameTypeSearchOptions)Enum.Parse(typeof(GameTypeSearchOptions), m.Key)).ToArray();

            // When every option is selected, for example all 5 of 5 genres, null is sent in place
            // of the full list. The same rule applies to distributors and types.
            if (selectedGenres.Length == this.Genres.Count)
                selectedGenres = null;

            if (selectedDistributor.Length == this.Distributors.Count)
                selectedDistributor = null;

            if (selectedType.Length == this.Types.Count)
                selectedType = null;

            IGameStoreResponse<IEnumerable<Game>> tempResponse = new GameStoreResponse<IEnumerable<Game>>();
            try
            {
                // Category is always null, the argument after IsContainsFreeGame is always false,
                // and a missing gameId is sent as 0. startIndex and pageSize select the page.
                tempResponse = await server.GetRecommendedGamesAsync(
                    null, // category
                    selectedGenres, // genre
                    selectedDistributor, //distributors
                    searchKey, // search text
                    ConvertEnum<GameSorts>(SelectedSort.Key), // sort
                    selectedType,
                    ConvertEnum<ExpireTimeTypes>(SelectedView.Key), // expire time type
                    IsContainsFreeGame,
                    false,
                    gameId ?? 0,
                    startIndex,
                    pageSize
                    );
            }
            catch (Exception ex)
            {
                // The exception becomes a Failed response whose Description holds its text, and it
                // is returned like any server reply.
                tempResponse.Description = ex.ToString();
                tempResponse.Status = GameStoreResponseStatuses.Failed;
                UtilityHelper.PrintLog(string.Format("[Deals] [NotInterested] [GetRecommendedGamesAsync] failed.{0}{1}", Environment.NewLine, ex), isOnlyDebug: true);
            }
            return tempResponse;
        }
    }
}
