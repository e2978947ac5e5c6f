/*
 * Presents one Humble Bundle entry to the view. The constructor stores the item and fetches the
 * server time once through a new GameStoreClientEx. It then derives the description-level and
 * discount flags from the item; after that, those flags change only through their own setters.
 * ItemIndex drives IsShowAboveText, so whatever assigns positions also decides which entries show
 * the upper text. Two parameterised commands open the price-comparison view for a game picked by
 * cover or by name, and the name route also reports the name to the deals detect module; a third
 * command opens the item's source address.
 */
using System;
using System.Linq;

using Ixtelin.VR.Commons;
using Ixtelin.GameStore.Models;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Evnelia.Services.GameStore;
using System.Diagnostics;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
	/// <summary>
	/// Each setter below returns early when the value is unchanged, so RaisePropertyChanged fires
	/// only on an actual change.
	/// </summary>
	public class HumbleBundleItemViewModel : ObservableObject
	{
        /// <summary>
        /// The PropertyName constants carry the exact names passed to RaisePropertyChanged;
        /// renaming a property without its constant would leave bindings unnotified.
        /// </summary>
        public const string ItemPropertyName = "Item";
		private HumbleBundleItem _item;

        public const string ItemIndexPropertyName = "ItemIndex";
        private int _itemIndex = 0;

        public const string IsShowAboveTextPropertyName = "IsShowAboveText";
        private bool _isShowAboveText = false;

        public const string IsShowBasicDescriptionPropertyName = "IsShowBasicDescription";
        private bool _isShowBasicDescription = false;

        public const string IsShowAverageDescriptionPropertyName = "IsShowAverageDescription";
        private bool _isShowAverageDescription = false;

        public const string IsShowMoreDescriptionPropertyName = "IsShowMoreDescription";
        private bool _isShowMoreDescription = false;

        public const string HasDiscountPropertyName = "HasDiscount";
        private bool _hasDiscount = false;

        public const string CurrentServerTimePropertyName = "CurrentServerTime";
        /// <summary>
        /// Holds DateTime.MinValue only until the constructor replaces it with the result of
        /// GetServerTime.
        /// </summary>
        private DateTime _currentServerTime = DateTime.MinValue;

		public HumbleBundleItemViewModel(HumbleBundleItem item)
		{
            _goToGameDetailFromCoverCommand = new RelayCommand<HumbleBundleGameCover>(GoToGameDetailFromCover, CanGoToGameDetailFromCover);
            _goToGameDetailFromNameCommand = new RelayCommand<HumbleBundleGameName>(GoToGameDetailFromName, CanGoToGameDetailFromName);
            _goSourceWebPageCommand = new RelayCommand(GoSourceWebPage, CanGoSourceWebPage);

            _item = item;

            // The server time is fetched synchronously on every construction, so building a list
            // of items makes one GetServerTime call per item.
            GameStoreClientEx client = new GameStoreClientEx(ServiceLocator.AccountService);
            _currentServerTime = client.GetServerTime();
            // item must be non-null here because its ItemType is read. Each flag is true only when
            // ItemType equals its matching member. These assignments go straight to the fields, so
            // no change notifications fire during construction.
            _isShowBasicDescription = (item.ItemType == HumbleBundleItemTypes.Basic);
            _isShowAverageDescription = (item.ItemType == HumbleBundleItemTypes.Average);
            _isShowMoreDescription = (item.ItemType == HumbleBundleItemTypes.More);
            // A Discount of 0 or any negative value leaves HasDiscount false; for example, a
            // Discount of 15 sets it true.
            _hasDiscount = item.Discount > 0;
		}
        public HumbleBundleItem Item
        {
            get
            {
                return _item;
            }
            // Replacing the item does not recompute the description flags or HasDiscount, which
            // are derived only in the constructor.
            protected set
            {
                if (_item == value)
                    return;

                _item = value;
                this.RaisePropertyChanged(ItemPropertyName);
            }
        }
        public int ItemIndex
        {
            get
            {
                return _itemIndex;
            }
            set
            {
                if (_itemIndex == value)
                    return;

                _itemIndex = value;
                this.RaisePropertyChanged(ItemIndexPropertyName);
                // Derived after the index is stored: positions 0 and 1 hide the text, and 2 and
                // above show it. Because of the early return above, assigning the same index again
                // never re-derives it.
                this.IsShowAboveText = value > 1;
            }
        }
        public bool IsShowAboveText
        {
            get
            {
                return _isShowAboveText;
            }
            set
            {
                if (_isShowAboveText == value)
                    return;

                _isShowAboveText = value;
                this.RaisePropertyChanged(IsShowAboveTextPropertyName);
            }
        }
        public bool IsShowBasicDescription
        {
            get
            {
                return _isShowBasicDescription;
            }
            set
            {
                if (_isShowBasicDescription == value)
                    return;

                _isShowBasicDescription = value;
                this.RaisePropertyChanged(IsShowBasicDescriptionPropertyName);
            }
        }
        public bool IsShowAverageDescription
        {
            get
            {
                return _isShowAverageDescription;
            }
            set
            {
                if (_isShowAverageDescription == value)
                    return;

                _isShowAverageDescription = value;
                this.RaisePropertyChanged(IsShowAverageDescriptionPropertyName);
            }
        }
        public bool IsShowMoreDescription
        {
            get
            {
                return _isShowMoreDescription;
            }
            set
            {
                if (_isShowMoreDescription == value)
                    return;

                _isShowMoreDescription = value;
                this.RaisePropertyChanged(IsShowMoreDescriptionPropertyName);
            }
        }
        public bool HasDiscount
        {
            get
            {
                return _hasDiscount;
            }
            set
            {
                if (_hasDiscount == value)
                    return;

                _hasDiscount = value;
                this.RaisePropertyChanged(HasDiscountPropertyName);
            }
        }
        public DateTime CurrentServerTime
        {
            get
            {
                return _currentServerTime;
            }
            set
            {
                if (_currentServerTime == value)
                    return;

                _currentServerTime = value;
                this.RaisePropertyChanged(CurrentServerTimePropertyName);
            }
        }
        public const string GoToGameDetailFromCoverCommandPropertyName = "GoToGameDetailFromCoverCommand";
        private RelayCommand<HumbleBundleGameCover> _goToGameDetailFromCoverCommand;
        public ICommand GoToGameDetailFromCoverCommand
        {
            get
            {
                return _goToGameDetailFromCoverCommand;
            }
        }
        /// <summary>
        /// There is no null check here; the command's CanExecute reports false for a null cover or
        /// a GameID of 0 or less. Exceptions from Initlize or navigation are not caught.
        /// </summary>
        private void GoToGameDetailFromCover(HumbleBundleGameCover cover)
        {
            VMComparePrices compare = ViewModelLocator.GameStoreComparePricesVM;
            compare.Initlize(cover.GameID);
            GameStoreController.NavigateToView(compare); 
        }
        private bool CanGoToGameDetailFromCover(HumbleBundleGameCover cover)
        {
            return cover != null && cover.GameID > 0;
        }
        public const string GoToGameDetailFromNameCommandPropertyName = "GoToGameDetailFromNameCommand";
        private RelayCommand<HumbleBundleGameName> _goToGameDetailFromNameCommand;
        public ICommand GoToGameDetailFromNameCommand
        {
            get
            {
                return _goToGameDetailFromNameCommand;
            }
        }
        /// <summary>
        /// Navigation happens before the big-data report, so a failure in GetDetectModule or
        /// ComparePrice is only logged and never stops the page change.
        /// </summary>
        private void GoToGameDetailFromName(HumbleBundleGameName name)
        {
            VMComparePrices compare = ViewModelLocator.GameStoreComparePricesVM;
            compare.Initlize(name.GameID);
            GameStoreController.NavigateToView(compare);

            try
            {
                Ixtelin.Evnelia.Model.BigData.Interfaces.IDealsDetectModule offerDD = Services.BigData.DCSService.GetDetectModule<Ixtelin.Evnelia.Model.BigData.Interfaces.IDealsDetectModule>();
                offerDD.ComparePrice(name.Name);
            }
            catch (Exception ex)
            {
                Ixtelin.Evnelia.Services.UtilityHelper.PrintLog(String.Format("[HumbleBundleItemViewModel] [GoToGameDetailFromName] collect bigdata failed.\r\n{0}", ex), null, true); 
            }
        }
        private bool CanGoToGameDetailFromName(HumbleBundleGameName name)
        {
            // Same rule as the cover command: a null name or a GameID of 0 or less disables the
            // command.
            return name != null && name.GameID > 0;
        }
        public const string GoSourceWebPageCommandPropertyName = "GoSourceWebPageCommand";
        private RelayCommand _goSourceWebPageCommand;
        public ICommand GoSourceWebPageCommand
        {
            get
            {
                return _goSourceWebPageCommand;
            }
        }
        private void GoSourceWebPage()
        {
            try
            {
                // OriginalString passes the URL text exactly as it was given to the Uri. Any
                // failure to start the process is logged instead of thrown.
                Process.Start(_item.SourceUrl.OriginalString);
            }
            catch (Exception ex)
            {
                Ixtelin.Evnelia.Services.UtilityHelper.PrintLog("Open Browser Failed " + ex, null, true); 
            }
        }
        private bool CanGoSourceWebPage()
        {
            // Checked against the current _item, so the result follows whichever item was last set
            // through Item.
            return _item != null && _item.SourceUrl != null;
        }
	}
}
