/*
 * Navigation view model for the games area: it maps a GamesNavigationType to the child view model
 * that becomes ActiveVM and forwards navigation requests to an attached view. A view attaches
 * through ViewLoaded and detaches through ViewUnloaded, and NavigateTo reaches the view only while
 * one is attached, so requests made with no view attached are dropped. GetNewPage selects the
 * child, links it back to this instance through ParentVM, and records the page in both CurrentPage
 * and CurrentPageID.
 */
using System;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.WPF.Library;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Utilities;
namespace Ixtelin.Evnelia.ViewModel.Games
{
    public class VMGamesNavigation : BaseNavigationViewModel
    {
        /// <summary>
        /// This holds the game box child from the first default-page request onward, so later
        /// default navigations reuse that same instance instead of asking the locator again.
        /// </summary>
        VMGameBox _vmGameBox = null;
        IVMGamesNavigationView _view;

        #region Constructors

        public VMGamesNavigation()
        {
            Index = 0;
        }

        public void ViewLoaded(IVMGamesNavigationView view)
        {
            _view = view;
        }

        public void ViewUnloaded()
        {
            _view = null;
        }

        #endregion Constructors

        public void NavigateTo(GamesNavigationType target)
        {
            ViewNavigateTo(target);
        }

        /// <summary>
        /// CurrentPageID is a plain field with no change notification, and GetNewPage sets it
        /// together with the base CurrentPage.
        /// </summary>
        GamesNavigationType _currentPageID;
        public GamesNavigationType CurrentPageID
        {
            get
            {
                return _currentPageID;
            }
            set
            {
                _currentPageID = value;
            }
        }

        public IBaseViewModel GetNewPage(GamesNavigationType param)
        {
            switch (param)
            {
                case GamesNavigationType.SyncSaveGames:
                    {
                        // The repository entry "SaveGamesVM" is preferred. If it is absent or not
                        // a VMSaveGames, the as-cast yields null and the locator's instance is
                        // used.
                        VMSaveGames saveGamesVM = DataRepository.Default["SaveGamesVM"] as VMSaveGames;
                        if (saveGamesVM != null)
                        {
                            ActiveVM = saveGamesVM;
                        }
                        else
                        {
                            ActiveVM = ViewModelLocator.SaveGamesVM;
                        }
                    }
                    break;
                case GamesNavigationType.LocalStreaming:
                    {
                        // Local streaming always takes the locator's instance, with no repository
                        // lookup or caching here.
                        ActiveVM = ViewModelLocator.LocalStreamingVM;
                    }
                    break;
                default:
                    {
                        // Every other value, including any enum value not listed above, falls
                        // through to the game box page.
                        if (_vmGameBox != null)
                        {
                            ActiveVM = _vmGameBox;
                        }
                        else
                        {
                            ActiveVM = _vmGameBox = ViewModelLocator.GameBoxVM;
                        }
                    }
                    break;
            }
            // ParentVM is set on every selection, including reused instances, so the active child
            // always points back to this navigation view model.
            ActiveVM.ParentVM = this;

            this.CurrentPage = param;
            CurrentPageID = param;
            return ActiveVM;
        }

        #region NavigateTo

        void ViewNavigateTo(GamesNavigationType target)
        {
            // Without an attached view (before ViewLoaded or after ViewUnloaded), the request is
            // silently ignored.
            if (_view != null)
            {
                _view.NavigateTo(target);
            }
        }


        #endregion NavigateTo
    }
}
