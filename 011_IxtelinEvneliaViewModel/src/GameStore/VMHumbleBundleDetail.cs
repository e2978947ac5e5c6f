/*
 * Loads one Humble bundle for its page. ViewLoad fetches the bundle of the current Game through
 * the client resolved from the Ninject kernel, and setting HumbleBundle rebuilds Items with one
 * HumbleBundleItemViewModel per item. IsLoading blocks a second load until the first ends and is
 * cleared even when the request fails or throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.WPF.Library.MVVM;
using Ninject;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// The page of a Humble bundle: its description and the items it offers, loaded when the page is shown.
    /// </summary>
    public class VMHumbleBundleDetail : SlideBaseViewModel
    {
        private Game _game;
        private HumbleBundle _humbleBundle;
        private ObservableCollection<HumbleBundleItemViewModel> _items;
        private bool _isLoading;

        public Game Game
        {
            get { return _game; }
            set
            {
                _game = value;
                RaisePropertyChanged("Game");
            }
        }

        public HumbleBundle HumbleBundle
        {
            get { return _humbleBundle; }
            set
            {
                _humbleBundle = value;
                RaisePropertyChanged("HumbleBundle");
                // Rebuilt on every assignment so it always matches the bundle; a null bundle or a
                // null item list gives null Items, not an empty list.
                Items = value == null || value.Items == null ? null
                    : new ObservableCollection<HumbleBundleItemViewModel>(value.Items.Select(p => new HumbleBundleItemViewModel(p)));
            }
        }

        public ObservableCollection<HumbleBundleItemViewModel> Items
        {
            get { return _items; }
            private set
            {
                _items = value;
                RaisePropertyChanged("Items");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public async void ViewLoad(object view)
        {
            Game game = _game;
            // A missing game, or a load that is already running, makes the call do nothing.
            if (game == null || _isLoading)
                return;

            IsLoading = true;
            try
            {
                // The client is resolved from the kernel on each load rather than stored.
                IGameStoreResponse<HumbleBundle> response = await KernelLoader.Kernel.Get<IGameStoreClientEx>().GetHumbleBundle(game.ID);
                // When HandleResponse reports a failure by returning true, HumbleBundle keeps its
                // earlier value.
                if (!GameStoreController.HandleResponse(response, "GetHumbleBundle failed", false))
                    HumbleBundle = response.Data;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMHumbleBundleDetail] load failed.\r\n{0}", ex));
            }
            finally
            {
                // In finally so a failed or throwing request still lets the next ViewLoad run.
                IsLoading = false;
            }
        }
    }
}
