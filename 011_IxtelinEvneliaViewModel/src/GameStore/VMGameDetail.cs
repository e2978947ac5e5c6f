/*
 * View model behind a store game's detail page. Initlize takes a GameEx, then loads its data from
 * the injected store client in a fixed sequence: server time, wishlist state, details, media list,
 * coupons, comments target and rating data. Around that sequence it toggles IsLoading and sends
 * begin, success or failed process messages under one shared token. Commands add or remove the
 * wishlist entry, show media, compare prices, open recommendations, coupons and the rating page,
 * open or mark owned games, and mostly read Game, so they expect Initlize to have run first. The
 * constructor subscribes to language changes and to the not-installed game service, and Cleanup
 * must be called to detach them.
 */
using Ninject;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.Games;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.Games;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
	/// <summary>
	/// Holds one displayed game at a time. Every server-backed step converts exceptions into a
	/// Failed response object, so success and failure flow through the same response check.
	/// </summary>
	public class VMGameDetail : BaseViewModel
	{
		/// <summary>
		/// Four commands are created eagerly here, while the rest are created lazily in their
		/// getters. The server passed in is the client used by the wishlist commands and by
		/// Initlize.
		/// </summary>
		public VMGameDetail(IGameStoreClientEx server)
		{
			this._couponViewDetailCommand = new RelayCommand<Coupon>(new Action<Coupon>(this.CouponViewDetail), new Func<Coupon, bool>(this.CanCouponViewDetail));
			this._openOwnedGameCommand = new RelayCommand(new Action(this.OpenOwnedGame), new Func<bool>(this.CanOpenOwnedGame));
			this._setGameMarkCommand = new RelayCommand<SetGameMarkCommandParameter>(new Action<SetGameMarkCommandParameter>(this.SetGameMark), new Func<SetGameMarkCommandParameter, bool>(this.CanSetGameMark));
			this._goOwnedPageCommand = new RelayCommand(new Action(this.GoOwnedPage), new Func<bool>(this.CanGoOwnedPage));
			this.server = server;
			// Takes the shared comments view model from the locator, so Initlize later points it
			// at this page's game.
			this.CommentsViewModel = ViewModelLocator.GameStoreCommentsVM;
			// The event keeps a delegate to this instance until Cleanup removes it, so a page that
			// is never cleaned up stays reachable from the listener.
			LanguageListener.Default.LanguageChangedEvent += this.Default_LanguageChangedEvent;
			NotInstalledGameService @default = NotInstalledGameService.Default;
			// Registers weak handlers so the added and removed callbacks can sync the displayed
			// game's owned flags. Cleanup passes fresh delegates built from the same two methods.
			@default.AddWeakNotInstalledGamesAddedHandler(new EventHandler<NotInstalledGamesArgs>(this.UninstalledGameService_UninstalledGamesAdded));
			@default.AddWeakNotInstalledGamesRemovedHandler(new EventHandler<NotInstalledGamesArgs>(this.UninstalledGameService_UninstalledGamesRemoved));
		}

		/// <summary>
		/// Undoes the three subscriptions made in the constructor after the base cleanup runs.
		/// </summary>
		public override void Cleanup()
		{
			base.Cleanup();
			LanguageListener.Default.LanguageChangedEvent -= this.Default_LanguageChangedEvent;
			NotInstalledGameService @default = NotInstalledGameService.Default;
			@default.RemoveWeakNotInstalledGamesAddedHandler(new EventHandler<NotInstalledGamesArgs>(this.UninstalledGameService_UninstalledGamesAdded));
			@default.RemoveWeakNotInstalledGamesRemovedHandler(new EventHandler<NotInstalledGamesArgs>(this.UninstalledGameService_UninstalledGamesRemoved));
		}

		/// <summary>
		/// One token shared by the wishlist commands and Initlize, so listeners get begin, success
		/// and failed messages from all of them on the same channel.
		/// </summary>
		public const string ProcessMessageToken = "VMCommentsAndVMGameDetailProcessMessageToken";

		/// <summary>
		/// Sent with a null payload by Initlize, and only when the detail request's response passes
		/// the check.
		/// </summary>
		public const string DetailLoadCompletedMessageToken = "DetailLoadCompletedMessageToken";

		public const string IsLoadingPropertyName = "IsLoading";

		/// <summary>
		/// Busy flag for server work started by the wishlist commands and Initlize.
		/// </summary>
		private bool isLoading;

		/// <summary>
		/// The setter also re-queries both wishlist commands, whose CanExecute is false while
		/// loading. The null checks are needed because those commands exist only after their
		/// getters have been read.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				return this.isLoading;
			}
			set
			{
				if (this.isLoading == value)
				{
					return;
				}
				base.RaisePropertyChanging("IsLoading");
				this.isLoading = value;
				base.RaisePropertyChanged("IsLoading");
				if (this.addToWishlistCommand != null)
				{
					this.addToWishlistCommand.RaiseCanExecuteChanged();
				}
				if (this.removeFromWishlistCommand != null)
				{
					this.removeFromWishlistCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public const string GamePropertyName = "Game";

		private GameEx game;

		/// <summary>
		/// Private setter, so the game changes only through Initlize. The equality check compares
		/// references, so passing the same instance raises no change.
		/// </summary>
		public GameEx Game
		{
			get
			{
				return this.game;
			}
			private set
			{
				if (this.game == value)
				{
					return;
				}
				base.RaisePropertyChanging("Game");
				this.game = value;
				base.RaisePropertyChanged("Game");
			}
		}

		public const string VideosAndScreenshotsPropertyName = "VideosAndScreenshots";

		private ObservableCollection<object> _videosAndScreenshots;

		/// <summary>
		/// Initlize replaces this whole collection rather than editing it, so bindings see one
		/// property change per load.
		/// </summary>
		public ObservableCollection<object> VideosAndScreenshots
		{
			get
			{
				return this._videosAndScreenshots;
			}
			set
			{
				if (this._videosAndScreenshots == value)
				{
					return;
				}
				base.RaisePropertyChanging("VideosAndScreenshots");
				this._videosAndScreenshots = value;
				base.RaisePropertyChanged("VideosAndScreenshots");
			}
		}

		public const string CommentsViewModelPropertyName = "CommentsViewModel";

		private VMComments commentsViewModel;

		/// <summary>
		/// Unlike most setters here, this one raises only PropertyChanged, not PropertyChanging.
		/// </summary>
		public VMComments CommentsViewModel
		{
			get
			{
				return this.commentsViewModel;
			}
			set
			{
				if (this.commentsViewModel == value)
				{
					return;
				}
				this.commentsViewModel = value;
				base.RaisePropertyChanged(VMGameDetail.CommentsViewModelPropertyName);
			}
		}

		public const string ServerTimePropertyName = "ServerTime";

		private DateTime _serverTime;

		/// <summary>
		/// Filled by Initlize from server.GetServerTime only after UpdateServerTimeAsync passes the
		/// response check.
		/// </summary>
		public DateTime ServerTime
		{
			get
			{
				return this._serverTime;
			}
			set
			{
				if (DateTime.Equals(this._serverTime, value))
				{
					return;
				}
				this._serverTime = value;
				base.RaisePropertyChanged(VMGameDetail.ServerTimePropertyName);
			}
		}

		public const string EnableGotoComparePricePropertyName = "EnableGotoComparePrice";

		private bool enableGotoComparePrice;

		public bool EnableGotoComparePrice
		{
			get
			{
				return this.enableGotoComparePrice;
			}
			set
			{
				if (this.enableGotoComparePrice == value)
				{
					return;
				}
				base.RaisePropertyChanging(VMGameDetail.EnableGotoComparePricePropertyName);
				this.enableGotoComparePrice = value;
				base.RaisePropertyChanged(VMGameDetail.EnableGotoComparePricePropertyName);
			}
		}

		public const string CanNavigateToComparePricePropertyName = "CanNavigateToComparePrice";

		/// <summary>
		/// Set from Initlize's argument, which defaults to false.
		/// </summary>
		private bool canNavigateToComparePrice;

		public bool CanNavigateToComparePrice
		{
			get
			{
				return this.canNavigateToComparePrice;
			}
			set
			{
				if (this.canNavigateToComparePrice == value)
				{
					return;
				}
				base.RaisePropertyChanging("CanNavigateToComparePrice");
				this.canNavigateToComparePrice = value;
				base.RaisePropertyChanged("CanNavigateToComparePrice");
			}
		}

		public const string CouponsPropertyName = "Coupons";

		/// <summary>
		/// The same instance lives as long as the view model. Initlize clears and refills it, so
		/// bindings to Coupons never need a new collection.
		/// </summary>
		private ObservableCollection<Coupon> _coupons = new ObservableCollection<Coupon>();

		public ObservableCollection<Coupon> Coupons
		{
			get
			{
				return this._coupons;
			}
		}

		public const string IsFromSeeMoreGameLikeThisPropertyName = "IsFromSeeMoreGameLikeThis";

		private bool _isFromSeeMoreGameLikeThis;

		public bool IsFromSeeMoreGameLikeThis
		{
			get
			{
				return this._isFromSeeMoreGameLikeThis;
			}
			set
			{
				if (this._isFromSeeMoreGameLikeThis == value)
				{
					return;
				}
				this._isFromSeeMoreGameLikeThis = value;
				base.RaisePropertyChanged(VMGameDetail.IsFromSeeMoreGameLikeThisPropertyName);
			}
		}

		public const string IsFromNotInterestedGamesPropertyName = "IsFromNotInterestedGames";

		private bool _isFromNotInterestedGames;

		public bool IsFromNotInterestedGames
		{
			get
			{
				return this._isFromNotInterestedGames;
			}
			set
			{
				if (this._isFromNotInterestedGames == value)
				{
					return;
				}
				this._isFromNotInterestedGames = value;
				base.RaisePropertyChanged(VMGameDetail.IsFromNotInterestedGamesPropertyName);
			}
		}

		private RelayCommand addToWishlistCommand;

		/// <summary>
		/// Created on first read. Disabled while IsLoading is true, and IsLoading's setter
		/// re-queries it.
		/// </summary>
		public RelayCommand AddToWishlistCommand
		{
			get
			{
				return this.addToWishlistCommand ?? (this.addToWishlistCommand = new RelayCommand(new Action(this.ExecuteAddToWishlistCommand), new Func<bool>(this.CanExecuteAddToWishlistCommand)));
			}
		}

		/// <summary>
		/// Does nothing at all when offline: no busy flag and no message. Otherwise it sets
		/// IsLoading, sends begin, calls AddWishAsync with the game's ID and reports success or
		/// failure. this.game is dereferenced before the later null check, which guards only the
		/// analytics call.
		/// </summary>
		private async void ExecuteAddToWishlistCommand()
		{
			string processMsgToken = VMGameDetail.ProcessMessageToken;
			if (!GameStoreController.CheckIsOffline(true))
			{
				this.IsLoading = true;
				ProcessMessageManager.SendBegin(processMsgToken, string.Empty);
				// Created up front so the catch block has an object to mark as Failed when the
				// call throws.
				IGameStoreResponse response = new GameStoreResponse();
				try
				{
					IGameStoreResponse gameStoreResponse = await this.server.AddWishAsync(this.game.SourceGame.ID);
					response = gameStoreResponse;
				}
				catch (Exception ex)
				{
					response.Description = ex.ToString();
					response.Status = GameStoreResponseStatuses.Failed;
					UtilityHelper.PrintLog(string.Format("[Deals] [GameDetail] AddWishAsync failed.\r\n{0}", ex), null, true);
				}
				// A true result from HandleResponse is handled as the failure branch. The wishlist
				// flag is then set to false and a failed message is sent.
				if (GameStoreController.HandleResponse(response, "AddWish失败", true))
				{
					this.game.IsInWishlist = false;
					ProcessMessageManager.SendFailed(processMsgToken, string.Empty);
				}
				else
				{
					// On success the flag is set locally rather than reloaded from the server. The
					// analytics call that follows has its errors logged only, so it cannot undo
					// the result.
					this.game.IsInWishlist = true;
					ProcessMessageManager.SendSuccess(processMsgToken, string.Empty);
					if (this.Game != null && this.Game.SourceGame != null)
					{
						try
						{
							DCSService.GetDetectModule<IDealsDetectModule>().AddToWishlist(this.Game.SourceGame.Name);
						}
						catch (Exception ex2)
						{
							UtilityHelper.PrintLog(string.Format("[VMGameDetail] ExecuteAddToWishlistCommand collect bigdata failed.\r\n{0}", ex2), null, true);
						}
					}
				}
				// Reached after both branches, so the busy flag is cleared whether the call
				// succeeded or failed.
				this.IsLoading = false;
			}
		}

		private bool CanExecuteAddToWishlistCommand()
		{
			return !this.IsLoading;
		}

		private RelayCommand removeFromWishlistCommand;

		public RelayCommand RemoveFromWishlistCommand
		{
			get
			{
				return this.removeFromWishlistCommand ?? (this.removeFromWishlistCommand = new RelayCommand(new Action(this.ExecuteRemoveFromWishlistCommand), new Func<bool>(this.CanExecuteRemoveFromWishlistCommand)));
			}
		}

		/// <summary>
		/// Mirrors ExecuteAddToWishlistCommand with the flag values inverted: failure leaves
		/// IsInWishlist true and success sets it false.
		/// </summary>
		private async void ExecuteRemoveFromWishlistCommand()
		{
			string processMsgToken = VMGameDetail.ProcessMessageToken;
			if (!GameStoreController.CheckIsOffline(true))
			{
				this.IsLoading = true;
				ProcessMessageManager.SendBegin(processMsgToken, string.Empty);
				IGameStoreResponse response = new GameStoreResponse();
				try
				{
					IGameStoreResponse gameStoreResponse = await this.server.RemoveWishAsync(this.game.SourceGame.ID);
					response = gameStoreResponse;
				}
				catch (Exception ex)
				{
					response.Description = ex.ToString();
					response.Status = GameStoreResponseStatuses.Failed;
					UtilityHelper.PrintLog(string.Format("[Deals] [GameDetail] RemoveWishAsync failed.\r\n{0}", ex), null, true);
				}
				if (GameStoreController.HandleResponse(response, "RemoveWish失败", true))
				{
					this.game.IsInWishlist = true;
					ProcessMessageManager.SendFailed(processMsgToken, string.Empty);
				}
				else
				{
					this.game.IsInWishlist = false;
					ProcessMessageManager.SendSuccess(processMsgToken, string.Empty);
					if (this.Game != null && this.Game.SourceGame != null)
					{
						try
						{
							DCSService.GetDetectModule<IDealsDetectModule>().RemoveFromWishlist(this.Game.SourceGame.Name);
						}
						catch (Exception ex2)
						{
							UtilityHelper.PrintLog(string.Format("[VMGameDetail] ExecuteRemoveFromWishlistCommand collect bigdata failed.\r\n{0}", ex2), null, true);
						}
					}
				}
				this.IsLoading = false;
			}
		}

		private bool CanExecuteRemoveFromWishlistCommand()
		{
			return !this.IsLoading;
		}

		private RelayCommand showScreenshotsCommand;

		public RelayCommand ShowScreenshotsCommand
		{
			get
			{
				return this.showScreenshotsCommand ?? (this.showScreenshotsCommand = new RelayCommand(new Action(this.ExecuteShowScreenshotsCommand), new Func<bool>(this.CanExecuteShowScreenshotsCommand)));
			}
		}

		/// <summary>
		/// Re-checks CanExecute because Execute can be called directly. It resolves VMScreenshots
		/// from the kernel, hands it the source game and shows it as a modal window.
		/// </summary>
		private void ExecuteShowScreenshotsCommand()
		{
			if (this.CanExecuteShowScreenshotsCommand())
			{
				var vmscreenshots = KernelLoader.Kernel.Get<VMScreenshots>(new Ninject.Parameters.IParameter[0]);
				vmscreenshots.Game = this.game.SourceGame;
				ViewModelLocator.MainWindowVM.ShowModalWindow(vmscreenshots, true, null);
			}
		}

		/// <summary>
		/// True when the source game has at least one screenshot or at least one video. For
		/// example, 0 screenshots and 2 videos gives true, while null screenshots and an empty
		/// video list gives false.
		/// </summary>
		private bool CanExecuteShowScreenshotsCommand()
		{
			global::Ixtelin.GameStore.Models.Game sourceGame = this.Game != null ? this.Game.SourceGame : null;
			return sourceGame != null && ((sourceGame.Screenshots != null && sourceGame.Screenshots.Count > 0) || (sourceGame.Videos != null && sourceGame.Videos.Count > 0));
		}

		private RelayCommand gotoComparePriceCommand;

		public ICommand GotoComparePriceCommand
		{
			get
			{
				return this.gotoComparePriceCommand ?? (this.gotoComparePriceCommand = new RelayCommand(new Action(this.ExecuteGotoComparePriceCommand), new Func<bool>(this.CanExecuteGotoComparePriceCommand)));
			}
		}

		/// <summary>
		/// Offline does nothing. Otherwise the callback from Initlize runs first, then the game
		/// type picks the target view: Bundle opens the bundle price view, and Game opens the
		/// comparison view and logs an analytics event. For any other type only the callback runs.
		/// CanExecute checks Game alone, yet SourceGame is read here.
		/// </summary>
		private void ExecuteGotoComparePriceCommand()
		{
			if (!GameStoreController.CheckIsOffline(true))
			{
				if (this.goToCompareCallBack != null)
				{
					this.goToCompareCallBack();
				}
				if (this.Game.SourceGame.Type == GameTypes.Bundle)
				{
					var vmbundlePrices = KernelLoader.Kernel.Get<VMBundlePrices>(new Ninject.Parameters.IParameter[0]);
					vmbundlePrices.Initlize(this.Game);
					GameStoreController.NavigateToView(vmbundlePrices, false);
				}
				else if (this.Game.SourceGame.Type == GameTypes.Game)
				{
					var vmcomparePrices = KernelLoader.Kernel.Get<VMComparePrices>(new Ninject.Parameters.IParameter[0]);
					// The two flags passed to Initlize on the comparison view are false and true.
					vmcomparePrices.Initlize(this.Game, false, true);
					GameStoreController.NavigateToView(vmcomparePrices, false);
					if (this.Game.SourceGame != null)
					{
						try
						{
							DCSService.GetDetectModule<IDealsDetectModule>().ComparePrice(this.Game.SourceGame.Name);
						}
						catch (Exception ex)
						{
							UtilityHelper.PrintLog(string.Format("[VMGameDetail] ExecuteGoToComparePriceCommand failed.\r\n{0}", ex), null, true);
						}
					}
				}
			}
		}

		private bool CanExecuteGotoComparePriceCommand()
		{
			return this.Game != null;
		}

		private RelayCommand seeMoreLiveTheseCommand;

		public RelayCommand SeeMoreLiveTheseCommand
		{
			get
			{
				return this.seeMoreLiveTheseCommand ?? (this.seeMoreLiveTheseCommand = new RelayCommand(new Action(this.ExecuteSeeMoreLiveTheseCommand), new Func<bool>(this.CanExecuteSeeMoreLiveTheseCommand)));
			}
		}

		/// <summary>
		/// Builds the recommendations view with a client resolved from the kernel and the current
		/// game's ID wrapped as a nullable int.
		/// </summary>
		private void ExecuteSeeMoreLiveTheseCommand()
		{
			GameStoreController.NavigateToView(new VMRecommendedMoreGames(KernelLoader.Kernel.Get<IGameStoreClientEx>(new Ninject.Parameters.IParameter[0]), new int?(this.Game.SourceGame.ID)), false);
		}

		/// <summary>
		/// Requires both Game and its SourceGame, since Execute reads the ID through both.
		/// </summary>
		private bool CanExecuteSeeMoreLiveTheseCommand()
		{
			return (this.Game != null) && (this.Game.SourceGame != null);
		}

		private RelayCommand _openMetacriticSourceCommand;

		public ICommand OpenMetacriticSourceCommand
		{
			get
			{
				// Has no CanExecute delegate, so the command is always enabled and the checks live
				// in OpenMetacriticSource.
				return this._openMetacriticSourceCommand ?? (this._openMetacriticSourceCommand = new RelayCommand(new Action(this.OpenMetacriticSource)));
			}
		}

		/// <summary>
		/// Public, so it can also be called directly. The whole chain down to SourceUrl must be
		/// non-null, and only an absolute http or https URL goes to Process.Start. Any exception is
		/// logged and swallowed.
		/// </summary>
		public void OpenMetacriticSource()
		{
			if (this.Game != null && this.Game.SourceGame != null && this.Game.SourceGame.Metacritic != null && this.Game.SourceGame.Metacritic.SourceUrl != null)
			{
				try
				{
					string url = this.Game.SourceGame.Metacritic.SourceUrl.OriginalString;
					if (VMGameDetail.IsWebUrl(url))
					{
						Process.Start(url);
					}
				}
				catch (Exception ex)
				{
					UtilityHelper.PrintLog(string.Format("GameDetail OpenMetacriticSource error: {0}", ex), null, true);
				}
			}
		}

		private RelayCommand<Coupon> _couponViewDetailCommand;

		public ICommand CouponViewDetailCommand
		{
			get
			{
				return this._couponViewDetailCommand;
			}
		}

		/// <summary>
		/// Adds an authentication value as the query parameter s. "&amp;" is used when the URL
		/// already contains "?", and "?" otherwise. For example, a URL ending in "/c?id=5" becomes
		/// "/c?id=5&amp;s=&lt;value&gt;", while one ending in "/c" becomes "/c?s=&lt;value&gt;".
		/// text is declared outside the try so the log can include the URL built so far.
		/// </summary>
		private void CouponViewDetail(Coupon e)
		{
			if (this.CanCouponViewDetail(e))
			{
				string text = null;
				try
				{
					string value = VMCoupon.CreateAuthenticationUrlParameter();
					text = e.SourceUrl;
					if (text.Contains("?"))
					{
						text = text + "&s=" + value;
					}
					else
					{
						text = text + "?s=" + value;
					}
					if (VMGameDetail.IsWebUrl(text))
					{
						Process.Start(text);
					}
				}
				catch (Exception ex)
				{
					UtilityHelper.PrintLog(string.Format("[Deals] [CouponViewDetail] failed, url:{0}\r\n{1}", text, ex), null, true);
				}
			}
		}

		/// <summary>
		/// Rejects a null coupon or one with a null or empty SourceUrl, so CouponViewDetail never
		/// builds from a missing URL.
		/// </summary>
		private bool CanCouponViewDetail(Coupon e)
		{
			return e != null && !string.IsNullOrEmpty(e.SourceUrl);
		}

		/// <summary>
		/// Accepts only absolute URIs with the http or https scheme. A file URI or a relative path
		/// such as "/games/1" returns false, and nothing is started for it.
		/// </summary>
		private static bool IsWebUrl(string url)
		{
			Uri uri;
			return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		public const string IsDuringOpenOwnedGamePropertyName = "IsDuringOpenOwnedGame";

		private bool _isDuringOpenOwnedGame;

		/// <summary>
		/// Read-only to bindings; the value changes only through SetIsDuringOpenOwnedGame.
		/// </summary>
		public bool IsDuringOpenOwnedGame
		{
			get
			{
				return this._isDuringOpenOwnedGame;
			}
		}

		private RelayCommand _openOwnedGameCommand;

		public ICommand OpenOwnedGameCommand
		{
			get
			{
				return this._openOwnedGameCommand;
			}
		}

		/// <summary>
		/// Handles three cases in order. If the service already has a not-installed entry for the
		/// ID, its remote detail is shown. Otherwise, if the scanner finds an installed game by
		/// name, the game box view model stored under "GameBoxVM" shows it, when that entry exists.
		/// Failing both, the game is registered locally as owned and its remote detail is shown.
		/// The busy flag is cleared in finally even when a step throws.
		/// </summary>
		private void OpenOwnedGame()
		{
			try
			{
				this.SetIsDuringOpenOwnedGame(true);
				global::Ixtelin.GameStore.Models.Game sourceGame = this.Game.SourceGame;
				global::Ixtelin.GameStore.Models.Game notInstalledGame = NotInstalledGameService.Default.GetNotInstalledGame(sourceGame.ID);
				if (notInstalledGame != null)
				{
					var vmremoteGameDetail = new VMRemoteGameDetail(notInstalledGame);
					ViewModelLocator.MainWindowVM.ShowModalWindow(vmremoteGameDetail, true, null);
				}
				else if (Singleton<IxtelinGameScanner>.Instance.IsGameExist(sourceGame.Name))
				{
					var vmgameBox = DataRepository.Default["GameBoxVM"] as VMGameBox;
					if (vmgameBox != null)
					{
						vmgameBox.ShowGameDetails(sourceGame.Name);
					}
				}
				else
				{
					NotInstalledGameService.Default.AddOwnedGameOnLocal(sourceGame);
					var vmremoteGameDetail2 = new VMRemoteGameDetail(sourceGame);
					ViewModelLocator.MainWindowVM.ShowModalWindow(vmremoteGameDetail2, true, null);
				}
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[VMComparePrices] OpenOwnedGame failed.\r\n{0}", ex), null, true);
			}
			finally
			{
				this.SetIsDuringOpenOwnedGame(false);
			}
		}

		private bool CanOpenOwnedGame()
		{
			return !this._isDuringOpenOwnedGame;
		}

		/// <summary>
		/// Has no equality check, so every call re-queries the command and raises PropertyChanged.
		/// The command is re-queried before the property change is raised.
		/// </summary>
		private void SetIsDuringOpenOwnedGame(bool isDuring)
		{
			this._isDuringOpenOwnedGame = isDuring;
			this.RaiseOpenOwnedGameCanExecuteChanged();
			base.RaisePropertyChanged("IsDuringOpenOwnedGame");
		}

		private void RaiseOpenOwnedGameCanExecuteChanged()
		{
			if (this._openOwnedGameCommand != null)
			{
				this._openOwnedGameCommand.RaiseCanExecuteChanged();
			}
		}

		public const string IsDuringGoOwnedPagePropertyName = "IsDuringGoOwnedPage";

		private bool _isDuringGoOwnedPage;

		public bool IsDuringGoOwnedPage
		{
			get
			{
				return this._isDuringGoOwnedPage;
			}
		}

		private RelayCommand _goOwnedPageCommand;

		public ICommand GoOwnedPageCommand
		{
			get
			{
				return this._goOwnedPageCommand;
			}
		}

		/// <summary>
		/// Navigates to the view model from ViewModelLocator.GameStoreNotInterestedVM. The body is
		/// synchronous, so the busy flag is set and cleared within the same call.
		/// </summary>
		private void GoOwnedPage()
		{
			try
			{
				this.SetIsDuringGoOwnedPage(true);
				GameStoreController.NavigateToView(ViewModelLocator.GameStoreNotInterestedVM, false);
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[VMComparePrices] GoOwnedPage failed.\r\n{0}", ex), null, true);
			}
			finally
			{
				this.SetIsDuringGoOwnedPage(false);
			}
		}

		private bool CanGoOwnedPage()
		{
			return !this._isDuringGoOwnedPage;
		}

		/// <summary>
		/// Same pattern as SetIsDuringOpenOwnedGame: store the flag, re-query the command, then
		/// raise the property change.
		/// </summary>
		private void SetIsDuringGoOwnedPage(bool isDuring)
		{
			this._isDuringGoOwnedPage = isDuring;
			this.RaiseGoOwnedPageCanExecuteChanged();
			base.RaisePropertyChanged("IsDuringGoOwnedPage");
		}

		private void RaiseGoOwnedPageCanExecuteChanged()
		{
			if (this._goOwnedPageCommand != null)
			{
				this._goOwnedPageCommand.RaiseCanExecuteChanged();
			}
		}

		public const string IsDuringSetGameMarkPropertyName = "IsDuringSetGameMark";

		private bool _isDuringSetGameMark;

		public bool IsDuringSetGameMark
		{
			get
			{
				return this._isDuringSetGameMark;
			}
		}

		private RelayCommand<SetGameMarkCommandParameter> _setGameMarkCommand;

		public ICommand SetGameMarkCommand
		{
			get
			{
				return this._setGameMarkCommand;
			}
		}

		/// <summary>
		/// The busy flag stays true across the awaited SetGameMarkAsync, so the command is disabled
		/// for the whole round trip. The server receives interested = !IsNotLike and owned =
		/// IsOwned. The response is not inspected, and only an exception skips the local updates
		/// that follow. Because this method is async void, the catch is what keeps errors from
		/// escaping.
		/// </summary>
		private async void SetGameMark(SetGameMarkCommandParameter e)
		{
			try
			{
				this.SetIsDuringSetGameMark(true);
				global::Ixtelin.GameStore.Models.Game game = this.Game.SourceGame;
				await KernelLoader.Kernel.Get<IGameStoreClientEx>(new Ninject.Parameters.IParameter[0]).SetGameMarkAsync(game.ID, !e.IsNotLike, e.IsOwned);
				// Both flag pairs are written together, so the user and store views of interest
				// and ownership agree after a mark.
				game.IsUserInterested = (game.IsInterested = !e.IsNotLike);
				game.IsUserOwned = (game.IsAlreadyOwn = e.IsOwned);
				NotInstalledGameService @default = NotInstalledGameService.Default;
				global::Ixtelin.GameStore.Models.Game notInstalledGame = @default.GetNotInstalledGame(game.ID);
				// Syncs the local owned list with the new mark. For example, owned with no local
				// entry adds the game, and not owned with an existing entry removes that entry.
				// Owned with an entry, or not owned with none, changes nothing.
				if (notInstalledGame == null && e.IsOwned)
				{
					@default.AddOwnedGameOnLocal(game);
				}
				else if (notInstalledGame != null && !e.IsOwned)
				{
					@default.RemoveOwnedGameOnLocal(notInstalledGame);
				}
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[VMComparePrices] SetGameMark failed.\r\n{0}", ex), null, true);
			}
			finally
			{
				this.SetIsDuringSetGameMark(false);
			}
		}

		/// <summary>
		/// Ignores the parameter and blocks only while a previous mark is still running.
		/// </summary>
		private bool CanSetGameMark(SetGameMarkCommandParameter e)
		{
			return !this._isDuringSetGameMark;
		}

		private void SetIsDuringSetGameMark(bool isDuring)
		{
			this._isDuringSetGameMark = isDuring;
			this.RaiseSetGameMarkCanExecuteChanged();
			base.RaisePropertyChanged("IsDuringSetGameMark");
		}

		private void RaiseSetGameMarkCanExecuteChanged()
		{
			if (this._setGameMarkCommand != null)
			{
				this._setGameMarkCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Callback, navigation flag and Game are set before any await or offline check, so
		/// bindings show the game even when offline. Offline, nothing else loads and IsLoading is
		/// untouched. Only a server time failure aborts the load. Failures of later steps leave
		/// their own data unchanged, and the load still ends with IsLoading false and a success
		/// message.
		/// </summary>
		public async void Initlize(GameEx game, bool canNavigateToComparePrice = false, Action goToCompareCallBack = null)
		{
			this.goToCompareCallBack = goToCompareCallBack;
			this.CanNavigateToComparePrice = canNavigateToComparePrice;
			this.Game = game;
			global::Ixtelin.GameStore.Models.Game sourceGame = game.SourceGame;
			if (!GameStoreController.CheckIsOffline(true))
			{
				string token = VMGameDetail.ProcessMessageToken;
				this.IsLoading = true;
				ProcessMessageManager.SendBegin(token, string.Empty);
				IGameStoreResponse<DateTime> updateServerTimeReponse = new GameStoreResponse<DateTime>();
				try
				{
					IGameStoreResponse<DateTime> gameStoreResponse = await this.server.UpdateServerTimeAsync(true);
					updateServerTimeReponse = gameStoreResponse;
				}
				catch (Exception ex)
				{
					updateServerTimeReponse.Description = ex.ToString();
					updateServerTimeReponse.Status = GameStoreResponseStatuses.Failed;
					UtilityHelper.PrintLog(string.Format("[Deals] [GameDetail] [UpdateServerTimeAsync] failed.\r\n{0}", ex), null, true);
				}
				// A failed server time response stops everything after it. IsLoading is reset
				// before the failed message is sent.
				if (GameStoreController.HandleResponse(updateServerTimeReponse, "Update server time failed", false))
				{
					this.IsLoading = false;
					ProcessMessageManager.SendFailed(token, string.Empty);
					return;
				}
				this.ServerTime = this.server.GetServerTime();
				IGameStoreResponse<bool> inWish = new GameStoreResponse<bool>();
				try
				{
					IGameStoreResponse<bool> gameStoreResponse3 = await this.server.IsWishAsync(sourceGame.ID);
					inWish = gameStoreResponse3;
				}
				catch (Exception ex2)
				{
					inWish.Description = ex2.ToString();
					inWish.Status = GameStoreResponseStatuses.Failed;
					UtilityHelper.PrintLog(string.Format("[Deals] [GameDetail] [IsWishAsync] failed.\r\n{0}", ex2), null, true);
				}
				// On failure IsInWishlist keeps whatever value the passed-in game already had.
				if (!GameStoreController.HandleResponse(inWish, "IsWish Failed", false))
				{
					game.IsInWishlist = inWish.Data;
				}
				IGameStoreResponse gameDetailResponse = new GameStoreResponse();
				try
				{
					IGameStoreResponse gameStoreResponse4 = await this.server.GetGameDetailAsync(sourceGame);
					gameDetailResponse = gameStoreResponse4;
				}
				catch (Exception ex3)
				{
					gameDetailResponse.Description = ex3.ToString();
					gameDetailResponse.Status = GameStoreResponseStatuses.Failed;
					UtilityHelper.PrintLog(string.Format("[Deals] [GameDetail] [GetGameDetailAsync] failed.\r\n{0}", ex3), null, true);
				}
				// DetailLoadCompletedMessageToken is sent only when this check passes, but loading
				// continues either way.
				if (!GameStoreController.HandleResponse(gameDetailResponse, "GetGameDetailAsync Failed", false))
				{
					Messenger.Default.Send<object>(null, VMGameDetail.DetailLoadCompletedMessageToken);
				}
				// Built from sourceGame after the detail request, with videos first and
				// screenshots after. For example, 2 videos and 3 screenshots give 5 items, with
				// the videos at indexes 0 and 1.
				var observableCollection = new ObservableCollection<object>();
				if (sourceGame.Videos != null)
				{
					foreach (Video item in sourceGame.Videos)
					{
						observableCollection.Add(item);
					}
				}
				if (sourceGame.Screenshots != null)
				{
					foreach (Screenshot item2 in sourceGame.Screenshots)
					{
						observableCollection.Add(item2);
					}
				}
				this.VideosAndScreenshots = observableCollection;
				IGameStoreResponse<IEnumerable<Coupon>> couponResponse = new GameStoreResponse<IEnumerable<Coupon>>();
				try
				{
					IGameStoreResponse<IEnumerable<Coupon>> gameStoreResponse5 = await this.server.GetGameCoupons(sourceGame.ID);
					couponResponse = gameStoreResponse5;
				}
				catch (Exception ex4)
				{
					couponResponse.Description = ex4.ToString();
					couponResponse.Status = GameStoreResponseStatuses.Failed;
					UtilityHelper.PrintLog(string.Format("[Deals] [GameDetail] [GetGameCoupons] failed.\r\n{0}", ex4), null, true);
				}
				// Cleared before the status check, so a failed request leaves the list empty
				// rather than showing coupons from a previously shown game. Status is tested
				// directly here instead of through HandleResponse.
				this._coupons.Clear();
				if (couponResponse.Status == GameStoreResponseStatuses.Success && couponResponse.Data != null)
				{
					foreach (Coupon current in couponResponse.Data)
					{
						this._coupons.Add(current);
					}
				}
				if (this.CommentsViewModel != null)
				{
					// Points the shared comments view model at this game, as the last step before
					// the optional rating fetch.
					this.CommentsViewModel.Game = game.SourceGame;
				}
				// Fetched only when the game has no Metacritic data yet. The result is stored on
				// sourceGame, so a later Initlize with the same instance skips the request.
				if (sourceGame.Metacritic == null)
				{
					IGameStoreResponse<Metacritic> metacriticResponse = new GameStoreResponse<Metacritic>();
					try
					{
						IGameStoreResponse<Metacritic> gameStoreResponse6 = await this.server.GetMetascritic(sourceGame.ID);
						metacriticResponse = gameStoreResponse6;
					}
					catch (Exception ex5)
					{
						metacriticResponse.Description = ex5.ToString();
						metacriticResponse.Status = GameStoreResponseStatuses.Failed;
						UtilityHelper.PrintLog(string.Format("[Deals] [GameDetail] [GetMetascritic] failed.\r\n{0}", ex5), null, true);
					}
					if (metacriticResponse.Data != null && metacriticResponse.Status == GameStoreResponseStatuses.Success)
					{
						sourceGame.Metacritic = metacriticResponse.Data;
					}
				}
				this.IsLoading = false;
				ProcessMessageManager.SendSuccess(token, string.Empty);
			}
		}

		/// <summary>
		/// Ignored until a game is shown. When the removed batch contains the shown game's ID, both
		/// owned flags are cleared, and the loop stops at the first match.
		/// </summary>
		private void UninstalledGameService_UninstalledGamesRemoved(object sender, NotInstalledGamesArgs e)
		{
			if (this.Game == null || this.Game.SourceGame == null)
			{
				return;
			}
			global::Ixtelin.GameStore.Models.Game sourceGame = this.Game.SourceGame;
			foreach (global::Ixtelin.GameStore.Models.Game current in e.Games)
			{
				if (current.ID == sourceGame.ID)
				{
					sourceGame.IsUserOwned = false;
					sourceGame.IsAlreadyOwn = false;
					break;
				}
			}
		}

		/// <summary>
		/// Counterpart of the removal handler: a matching ID in the added batch sets both owned
		/// flags to true.
		/// </summary>
		private void UninstalledGameService_UninstalledGamesAdded(object sender, NotInstalledGamesArgs e)
		{
			if (this.Game == null || this.Game.SourceGame == null)
			{
				return;
			}
			global::Ixtelin.GameStore.Models.Game sourceGame = this.Game.SourceGame;
			foreach (global::Ixtelin.GameStore.Models.Game current in e.Games)
			{
				if (current.ID == sourceGame.ID)
				{
					sourceGame.IsUserOwned = true;
					sourceGame.IsAlreadyOwn = true;
					break;
				}
			}
		}

		/// <summary>
		/// Passes string.Empty to the source game's InvalidateProperty. Errors are logged and
		/// swallowed, so they do not propagate back to whoever raised the language event.
		/// </summary>
		private void Default_LanguageChangedEvent(object sender, EventArgs e)
		{
			try
			{
				if (this.Game != null && this.Game.SourceGame != null)
				{
					this.Game.SourceGame.InvalidateProperty(string.Empty);
				}
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[Deals] [VMGameDetail] [Default_LanguageChangedEvent] failed.\r\n{0}", ex), null, false);
			}
		}

		/// <summary>
		/// Stored by Initlize and may be null. It is invoked at the start of
		/// ExecuteGotoComparePriceCommand, before any navigation.
		/// </summary>
		private Action goToCompareCallBack;

		/// <summary>
		/// Client used by the wishlist commands and Initlize. SetGameMark and the recommendations
		/// command resolve their own client from the kernel instead.
		/// </summary>
		private IGameStoreClientEx server;
	}
}
