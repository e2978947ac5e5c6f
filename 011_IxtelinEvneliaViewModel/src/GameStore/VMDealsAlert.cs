/*
 * Backs a feedback dialog for one game with two modes, chosen by SubmitType. Mode 0 reports a
 * deal's price with a distributor, a source URL and a price; mode 1 rates the game's cover as good
 * or bad with a message. Initlize sets Game and fills the distributor choices from the game's
 * deals before the dialog is used. The submit command checks the current mode's inputs and sends
 * them through the injected store client. It then either keeps the dialog open with an error
 * message, or records an analytics event, shows a tip and closes the modal window.
 */
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Toolkit.Helper;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMDealsAlert : BaseViewModel
    {
        /// <summary>
        /// Store client used by both submit paths; set once by the constructor.
        /// </summary>
        IGameStoreClientEx server;
        /// <summary>
        /// Backing text of Price, kept as typed and parsed only when a price is sent.
        /// </summary>
        string privce = "";
        public VMDealsAlert(IGameStoreClientEx server)
        {
            this.server = server;
        }
        public const string IsBusyPropertyName = "IsBusy";
        private bool isBusy = false;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                if (isBusy == value)
                {
                    return;
                }

                RaisePropertyChanging(IsBusyPropertyName);
                isBusy = value;
                RaisePropertyChanged(IsBusyPropertyName);
                // Submit availability depends on IsBusy, so the command is told to check
                // CanExecute again.
                RaiseSubmitCommandCanExecuteChanged();
            }
        }
        public const string UrlPropertyName = "Url";
        private string url;
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                if (url == value)
                {
                    return;
                }

                RaisePropertyChanging(UrlPropertyName);
                url = value;
                RaisePropertyChanged(UrlPropertyName);
                // Editing the URL clears any shown error, such as the URL format message set on
                // submit.
                ErrorMessage = null;
            }
        }
        /// <summary>
        /// Last Price text that was valid or empty; it is restored when the user types something
        /// that is not a non-negative number.
        /// </summary>
        string oldAvailablePrivce = null;
        public const string PricePropertyName = "Price";

        /// <summary>
        /// Keeps only text that IsAvailableDouble accepts. The new text is stored and announced
        /// first. If it is invalid, the last good text is put back and announced again, so the
        /// bound box reverts: with "12.5" shown, typing "12.5x" or "-3" brings back "12.5". Invalid
        /// empty text becomes "". Text that parses to zero, such as "00", is kept as typed.
        /// </summary>
        public string Price
        {
            get
            {
                return privce;
            }
            set
            {
                if (privce == value)
                {
                    return;
                }
                if (IsAvailableDouble(privce) || string.IsNullOrEmpty(privce))
                {
                    oldAvailablePrivce = privce;
                }
                RaisePropertyChanging(PricePropertyName);
                privce = value;
                RaisePropertyChanged(PricePropertyName);
                double temp;
                if (!IsAvailableDouble(value, out temp))
                {
                    if (!string.IsNullOrEmpty(Price))
                    {
                        privce = oldAvailablePrivce;
                    }
                    else
                    {
                        privce = "";
                    }
                    RaisePropertyChanged(PricePropertyName);
                    return;
                }
                else
                {
                    if (temp == 0)
                    {
                        if (value.ToString() != "0")
                        {
                            return;
                        }
                        else
                        {
                            privce = "0";
                            RaisePropertyChanged(PricePropertyName);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Validity check without the parsed number, used by the Price setter and by
        /// CanExecuteSubmitCommand.
        /// </summary>
        private bool IsAvailableDouble(string value)
        {
            double temp = 0;
            return IsAvailableDouble(value, out temp);
        }
        /// <summary>
        /// 处理输入框只能输入浮点数
        /// </summary>
        private bool IsAvailableDouble(string value, out double temp)
        {
            // temp ends as -1 on an early rejection, 0 when parsing fails, and the parsed number
            // otherwise, so only the return value says whether it is usable.
            temp = -1;
            if (value.Length == 20 && value.EndsWith("."))
            {
                return false;
            }
            // An e in either case fails, so exponent forms such as "1e5" are refused even though
            // double.TryParse could read them.
            if (value.ToLower().Contains("e"))
            {
                return false;
            }
            // Parsing follows the current culture's number format, and negative numbers fail.
            if (double.TryParse(value, out temp) && temp >= 0)
            {
                return true;
            }
            return false;
        }

        public const string ErrorMessagePropertyName = "ErrorMessage";
        private string errorMessage;
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                if (errorMessage == value)
                {
                    return;
                }

                RaisePropertyChanging(ErrorMessagePropertyName);
                errorMessage = value;
                RaisePropertyChanged(ErrorMessagePropertyName);
            }
        }

        public const string GamePropertyName = "Game";
        private Game game;
        public Game Game
        {
            get
            {
                return game;
            }
            private set
            {
                if (game == value)
                {
                    return;
                }

                RaisePropertyChanging(GamePropertyName);
                game = value;
                RaisePropertyChanged(GamePropertyName);
            }
        }

        public const string IsLikeCoverPropertyName = "IsLikeCover";
        /// <summary>
        /// Null until the user chooses; true rates the cover Good and false rates it Bad.
        /// </summary>
        private bool? isLikeCover;
        public bool? IsLikeCover
        {
            get
            {
                return isLikeCover;
            }
            set
            {
                if (isLikeCover == value)
                {
                    return;
                }

                RaisePropertyChanging(IsLikeCoverPropertyName);
                isLikeCover = value;
                RaisePropertyChanged(IsLikeCoverPropertyName);
            }
        }

        public const string CoverFeedbackMessagePropertyName = "CoverFeedbackMessage";
        private string coverFeedbackMessage;
        public string CoverFeedbackMessage
        {
            get
            {
                return coverFeedbackMessage;
            }
            set
            {
                if (coverFeedbackMessage == value)
                {
                    return;
                }

                RaisePropertyChanging(CoverFeedbackMessagePropertyName);
                coverFeedbackMessage = value;
                RaisePropertyChanged(CoverFeedbackMessagePropertyName);
            }
        }

        public const string SubmitTypePropertyName = "SubmitType";
        /// <summary>
        /// 0 selects price feedback and 1 selects cover feedback; any other value disables submit.
        /// </summary>
        private int submitType;
        public int SubmitType
        {
            get
            {
                return submitType;
            }
            set
            {
                if (submitType == value)
                {
                    return;
                }

                RaisePropertyChanging(SubmitTypePropertyName);
                submitType = value;
                RaisePropertyChanged(SubmitTypePropertyName);
            }
        }

        RelayCommand submitCommand;
        public RelayCommand SubmitCommand
        {
            get
            {
                // Created on first read; until then RaiseSubmitCommandCanExecuteChanged has
                // nothing to notify.
                return submitCommand ?? (submitCommand = new RelayCommand(ExecuteSubmitCommand, CanExecuteSubmitCommand));
            }
        }

        /// <summary>
        /// When a submit helper returns true, the dialog stays open and IsBusy is cleared, so the
        /// user can correct the input and send again. When it returns false, a price or cover
        /// analytics event is recorded for the game, with any failure only logged. The succeeded
        /// tip is then shown and the modal window closed. As an async void method, the command
        /// returns before the request finishes.
        /// </summary>
        private async void ExecuteSubmitCommand()
        {
            bool isSucceed = false;
            if (SubmitType == 0)
            {
                isSucceed = await SubmitPriceFeedback();
               
            }
            else if (SubmitType == 1)
            {
                isSucceed = await SubmitCoverFeddback();
            }
            if (isSucceed)
            {
                IsBusy = false;
                return;
            }
            if (Game != null)
            {
                try
                {
                    
                    IDealsDetectModule dealDetectModule = DCSService.GetDetectModule<IDealsDetectModule>();
                    if (SubmitType == 0)
                    {
                        dealDetectModule.FeedbackPrice(Game.Name);
                    }
                    else if (SubmitType == 1)
                    {
                        dealDetectModule.FeedbackCover(Game.Name);
                    }
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMDealsAlert] ExecuteSubmitCommand collect bigdata failed.\r\n{0}", ex), exceptionLog: true);
                }
            }
            GameStoreController.ShowTipDialog("FeedbackubmitSucceed", true, null);
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        /// <summary>
        /// Sends the cover rating. IsLikeCover must be non-null, which CanExecuteSubmitCommand
        /// ensures. A thrown exception becomes a response with Exception status, so HandleResponse
        /// receives it like any other response. A true result sets the failed message.
        /// </summary>
        async Task<bool> SubmitCoverFeddback()
        {
            IsBusy = true;
            // Starts as an empty response so the catch block has an object to fill.
            IGameStoreResponse result = new GameStoreResponse();
            try
            {
                result = await server.AddGameCoverFeedbackAsync(game.ID, isLikeCover.Value
                        ? GameCoverQualities.Good
                        : GameCoverQualities.Bad,
                        coverFeedbackMessage);
            }
            catch (Exception ex)
            {
                result.Description = ex.ToString();
                result.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[DealsAlert] [SubmitCoverFeddback] AddGameCoverFeedbackAsync failed.\r\n{0}", ex), exceptionLog: true);
            }
            bool isSucceed = GameStoreController.HandleResponse(result, "UPdateDeal失败", true);
            if (isSucceed)
            {
                ErrorMessage = UtilityHelper.GetStringResources("FeedbackSubmitFailed");
            }
            return isSucceed;
        }
        async Task<bool> SubmitPriceFeedback()
        {
            // A malformed URL returns true with an error message before IsBusy is set, so the
            // dialog stays open and usable.
            if (!IsUrl(url))
            {
                ErrorMessage = UtilityHelper.GetStringResources("GameStore_URLFormatWrong");
                return true;
            }
            if (string.IsNullOrEmpty(privce))
            {
                Price = "0";
            }
            GameDistributors TempDistributors = (GameDistributors)Enum.Parse(typeof(GameDistributors), SelectedDistributor.Key);
            // Price parses here because CanExecuteSubmitCommand only allows text that
            // IsAvailableDouble accepted, or the "0" just set.
            DealSource DealSource = new DealSource()
            {
                Price = double.Parse(Price),
                SourceUrl = url.ToString(),
            };
            // The reported deal is the one Initlize stored in the selected item's SourceObject.
            DealSource.DealID = (SelectedDistributor.SourceObject as Deal).ID;
            IsBusy = true;
            IGameStoreResponse result = new GameStoreResponse();
            try
            {
                result = await server.UpdateDealAsync(DealSource);
            }
            catch (Exception ex)
            {
                result.Description = ex.ToString();
                result.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [DealsAlert] [UpdateDealAsync] failed.\r\n{0}", ex), exceptionLog: true);
            }
            bool isSucceed = GameStoreController.HandleResponse(result, "UPdateDeal失败", true);
            if (isSucceed)
            {
                ErrorMessage = UtilityHelper.GetStringResources("FeedbackSubmitFailed");
            }
            return isSucceed;
        }
        /// <summary>
        /// Only absolute URIs pass, so text without a scheme, such as a bare host name, fails.
        /// </summary>
        private bool IsUrl(string url)
        {
            Uri uri = null;
            return Uri.TryCreate(url, UriKind.Absolute, out uri);
        }
        /// <summary>
        /// Price mode needs a selected distributor, a URL and valid price text; cover mode needs a
        /// rating choice and a message. Both modes need Game and no request in progress.
        /// </summary>
        private bool CanExecuteSubmitCommand()
        {
            if (SubmitType == 0)
            {
                return !IsBusy
                    && SelectedDistributor != null && Game != null
                    && !string.IsNullOrEmpty(url)
                       && IsAvailableDouble(privce);
            }
            else if (SubmitType == 1)
            {
                return !IsBusy && IsLikeCover != null && Game != null && !string.IsNullOrEmpty(CoverFeedbackMessage);
            }
            return false;
        }

        void RaiseSubmitCommandCanExecuteChanged()
        {
            if (submitCommand != null)
            {
                submitCommand.RaiseCanExecuteChanged();
            }
        }

        RelayCommand cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new RelayCommand(ExecuteCancelCommand, CanExecuteCancelCommand));
            }
        }

        void ExecuteCancelCommand()
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        bool CanExecuteCancelCommand()
        {
            return true;
        }

        public const string SelectedDistributorPropertyName = "SelectedDistributor";
        private EnumItem selectedDistributor;
        public EnumItem SelectedDistributor
        {
            get
            {
                return selectedDistributor;
            }
            set
            {
                if (selectedDistributor == value)
                {
                    return;
                }

                RaisePropertyChanging(SelectedDistributorPropertyName);
                selectedDistributor = value;
                RaisePropertyChanged(SelectedDistributorPropertyName);
            }
        }

        public const string DistributorsPropertyName = "Distributors";
        private List<EnumItem> distributors;
        public List<EnumItem> Distributors
        {
            get
            {
                return distributors;
            }
            set
            {
                if (distributors == value)
                {
                    return;
                }

                RaisePropertyChanging(DistributorsPropertyName);
                distributors = value;
                RaisePropertyChanged(DistributorsPropertyName);
            }
        }

        /// <summary>
        /// Sets Game and, when the game has deals, lists only deals with a TotalCouponCount of zero
        /// or less. Each item's Key is the distributor enum name, and its Value is the localized
        /// text found under the enum type's full name, a dot and the member name. The selected item
        /// is the one for selectedDeal, matched by reference, or the first item. With no deals,
        /// Distributors and SelectedDistributor keep their earlier values.
        /// </summary>
        internal void Initlize(Game game, Deal selectedDeal = null)
        {
            Game = game;
            if (game.Deals == null || game.Deals.Count == 0)
            {
                return;
            }
            List<EnumItem> distributors = new List<EnumItem>();
            string[] array = Enum.GetNames(typeof(GameDistributors));
            foreach (Deal item in game.Deals)
            {
                if (item.TotalCouponCount <= 0)
                {
                    EnumItem enumItemObj = new EnumItem()
                    {
                        Key = item.Distributor.ToString(),
                        Value = UtilityHelper.GetStringResources(string.Format("{0}.{1}", typeof(GameDistributors), item.Distributor)),
                        SourceObject = item
                    };
                    distributors.Add(enumItemObj);
                    if (item == selectedDeal)
                    {
                        SelectedDistributor = enumItemObj;
                    }
                }
            }
            if (selectedDeal == null && distributors.Count > 0)
            {
                SelectedDistributor = distributors[0];
            }
            Distributors = distributors;
            // Covers a selectedDeal that was given but not listed, for example one that has
            // coupons.
            if (SelectedDistributor == null && Distributors != null && Distributors.Count > 0)
            {
                SelectedDistributor = Distributors[0];
            }
        }
    }
}
