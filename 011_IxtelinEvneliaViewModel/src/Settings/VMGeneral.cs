/*
 * Backs the general settings page by mirroring flags from the shared user and app configuration
 * objects in bindable properties. Each setter writes its flag back into the config and saves it,
 * and some setters also push the value to a service or to the main window. The constructor loads
 * both configs and copies their flags into the backing fields without triggering any saves.
 * OnViewLoaded and OnViewUnloaded form a pair: loading subscribes to config changes, snapshots
 * both configs and fetches the game store settings. Unloading unsubscribes and, only when the
 * configs differ from the snapshots, reports the changes to a detect module. The wishlist flag
 * goes to the game store client and rolls back if the update fails.
 */
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.WindowsSystem;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.GameStore;
using System;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Evnelia.ViewModel.Settings
{
	public class VMGeneral : BaseViewModel
	{
		/// <summary>
		/// Snapshots of the user and app configs taken in OnViewLoaded. OnViewUnloaded compares
		/// against them to decide whether anything changed while the page was shown.
		/// </summary>
		private UserConfig _userConfigBackup;

		private AppConfig _appConfigBackup;

		/// <summary>
		/// Read from DataRepository in the constructor. Setters modify this object and then save
		/// it. It is null if the repository entry is missing or is not a UserConfig, and
		/// InitUserSetting then throws.
		/// </summary>
		private UserConfig _userConfig;

		private AppConfig _appConfig;

		private IGameStoreClientEx _gameStoreClient;

		public const string AutoShowVirtualKeyboardPropertyName = "AutoShowVirtualKeyboard";

		private bool _autoShowVirtualKeyboard;

		public const string IsShowAutoShowVirtualKeyboardPropertyName = "IsShowAutoShowVirtualKeyboard";

		private bool _isShowAutoShowVirtualKeyboard;

		public const string StartWithWindowsPropertyName = "StartWithWindows";

		private bool _startWithWindows;

		public const string EnableSoundPropertyName = "EnableSound";

		private bool _enableSound;

		public const string ShowGamepadWhenControllerAttachedPropertyName = "ShowGamepadWhenControllerAttached";

		private bool _showGamepadWhenControllerAttached;

		public const string RunKelInSystemtrayWhenSystemStartPropertyName = "RunKelInSystemtrayWhenSystemStart";

		private bool _runKelInSystemtrayWhenSystemStart;

		public const string LaunchKelWhenControllerConnectedPropertyName = "LaunchKelWhenControllerConnected";

		private bool _launchKelWhenControllerConnected;

		public const string IsEnableWishlistNotificationPropertyName = "IsEnableWishlistNotification";

		/// <summary>
		/// Stays true until LoadGameStoreSettings succeeds. Until then there is no server copy, so
		/// SaveGameStoreSettings ignores changes.
		/// </summary>
		private bool _isEnableWishlistNotification = true;

		public const string IsGameStoreSettingsAvailablePropertyName = "IsGameStoreSettingsAvailable";

		private bool _isGameStoreSettingsAvailable;

		public const string IsOpenSuspensionWindowPropertyName = "IsOpenSuspensionWindow";

		private bool _isOpenSuspensionWindow;

		/// <summary>
		/// The last settings object received from the game store, also reused as the update
		/// payload. It is null while a fetch runs or after a fetch fails, which disables saving.
		/// </summary>
		private UserSettings _gameStoreSettingsBackup;

		public bool AutoShowVirtualKeyboard
		{
			get
			{
				return this._autoShowVirtualKeyboard;
			}
			set
			{
				// Every setter has an equality guard. Because InitUserSetting writes the backing
				// fields directly, the initial load triggers no saves or side effects.
				if (this._autoShowVirtualKeyboard != value)
				{
					this._autoShowVirtualKeyboard = value;
					base.RaisePropertyChanged("AutoShowVirtualKeyboard");
					this._userConfig.AutoShowVirtualKeyboard = value;
					this.SaveUserConfig();
				}
			}
		}

		/// <summary>
		/// Used only for UI visibility and never persisted. Its value comes from
		/// SystemInfo.IsSupportTouch.
		/// </summary>
		public bool IsShowAutoShowVirtualKeyboard
		{
			get
			{
				return this._isShowAutoShowVirtualKeyboard;
			}
			set
			{
				if (this._isShowAutoShowVirtualKeyboard != value)
				{
					this._isShowAutoShowVirtualKeyboard = value;
					base.RaisePropertyChanged("IsShowAutoShowVirtualKeyboard");
				}
			}
		}

		public bool StartWithWindows
		{
			get
			{
				return this._startWithWindows;
			}
			set
			{
				if (this._startWithWindows != value)
				{
					this._startWithWindows = value;
					base.RaisePropertyChanged("StartWithWindows");
					this._appConfig.StartWithWindows = value;
					// The app config save is not awaited, so the system registration on the next
					// line runs straight away.
					ConfigService.SaveAppConfigAsync(this._appConfig);
					UtilityHelper.StartWithWindows(value);
					// Turning this off also clears the tray option through its setter, which saves
					// the app config a second time. Turning it on leaves the tray option
					// unchanged.
					if (!this._startWithWindows)
					{
						this.RunKelInSystemtrayWhenSystemStart = false;
					}
				}
			}
		}

		public bool EnableSound
		{
			get
			{
				return this._enableSound;
			}
			set
			{
				if (this._enableSound != value)
				{
					this._enableSound = value;
					base.RaisePropertyChanged("EnableSound");
					this._userConfig.EnableSound = value;
					this.SaveUserConfig();
					// Also sets the flag on PlaySoundService so the change takes effect at once.
					PlaySoundService.EnableSound = value;
				}
			}
		}

		public bool ShowGamepadWhenControllerAttached
		{
			get
			{
				return this._showGamepadWhenControllerAttached;
			}
			set
			{
				if (this._showGamepadWhenControllerAttached != value)
				{
					this._showGamepadWhenControllerAttached = value;
					base.RaisePropertyChanged("ShowGamepadWhenControllerAttached");
					this._userConfig.ShowGamepadWhenControllerAttached = value;
                    // The controller indicator shows only when a gamepad is connected and the
                    // option is on. For example, connected with the value false means the
                    // indicator is hidden.
                    ViewModelLocator.MainWindowVM.IsShowController = (Gamepad.State == GamepadState.Connected & value);
					this.SaveUserConfig();
				}
			}
		}

		public bool RunKelInSystemtrayWhenSystemStart
		{
			get
			{
				return this._runKelInSystemtrayWhenSystemStart;
			}
			set
			{
				if (this._runKelInSystemtrayWhenSystemStart != value)
				{
					this._runKelInSystemtrayWhenSystemStart = value;
					base.RaisePropertyChanged("RunKelInSystemtrayWhenSystemStart");
					// The tray option is stored in the app config as MinimizeToSystemTray.
					this._appConfig.MinimizeToSystemTray = value;
					ConfigService.SaveAppConfigAsync(this._appConfig);
				}
			}
		}

		public bool LaunchKelWhenControllerConnected
		{
			get
			{
				return this._launchKelWhenControllerConnected;
			}
			set
			{
				if (this._launchKelWhenControllerConnected != value)
				{
					this._launchKelWhenControllerConnected = value;
					base.RaisePropertyChanged("LaunchKelWhenControllerConnected");
					this._userConfig.LaunchKelWhenControllerConnected = value;
					this.SaveUserConfig();
				}
			}
		}

		public bool IsEnableWishlistNotification
		{
			get
			{
				return this._isEnableWishlistNotification;
			}
			set
			{
				if (this._isEnableWishlistNotification == value)
				{
					return;
				}
				this._isEnableWishlistNotification = value;
				base.RaisePropertyChanged("IsEnableWishlistNotification");
				// SaveGameStoreSettings returns early when the value already matches the server
				// copy. Setting this flag during a load or a rollback therefore sends no update.
				this.SaveGameStoreSettings();
			}
		}

		public bool IsGameStoreSettingsAvailable
		{
			get
			{
				return this._isGameStoreSettingsAvailable;
			}
			// Set to false while a fetch or update is in progress, so the view can disable the
			// wishlist option during that time.
			private set
			{
				if (this._isGameStoreSettingsAvailable == value)
				{
					return;
				}
				this._isGameStoreSettingsAvailable = value;
				base.RaisePropertyChanged("IsGameStoreSettingsAvailable");
			}
		}

		public bool IsOpenSuspensionWindow
		{
			get
			{
				return this._isOpenSuspensionWindow;
			}
			set
			{
				if (this._isOpenSuspensionWindow == value)
				{
					return;
				}
				this._isOpenSuspensionWindow = value;
				base.RaisePropertyChanged("IsOpenSuspensionWindow");
				this._userConfig.IsOpenSuspensionWindow = value;
				// Saved directly rather than through SaveUserConfig. The main window's suspension
				// window is then opened or closed to match the value.
				ConfigService.SaveUserConfigAsync(this._userConfig);
				VMMainWindow mainWindowVM = ViewModelLocator.MainWindowVM;
				if (value)
				{
					mainWindowVM.ShowSuspensionWindow();
					return;
				}
				mainWindowVM.CloseSuspensionWindow();
			}
		}

		public VMGeneral(IGameStoreClientEx gameStoreClient)
		{
			this._gameStoreClient = gameStoreClient;
			this._userConfig = (DataRepository.Default["UserConfig"] as UserConfig);
			this._appConfig = (DataRepository.Default["AppConfig"] as AppConfig);
			this.InitUserSetting();
		}

		/// <summary>
		/// Declared async void, so callers cannot await it. The handler subscription, the snapshots
		/// and the start of the game store fetch all happen before the first await.
		/// </summary>
		public async void OnViewLoaded()
		{
			ConfigService.UserConfigChanged += new EventHandler(this.ConfigService_UserConfigChanged);
			if (this._userConfig != null)
			{
				this._userConfigBackup = this._userConfig.Clone();
			}
			if (this._appConfig != null)
			{
				this._appConfigBackup = this._appConfig.Clone();
			}
			this.LoadGameStoreSettings();
			try
			{
				// One-time basic-data initialization that runs only while the DCS flag is unset.
				// The flag is set only after InitAsync completes, so a missing module or a failure
				// means it runs again on the next load.
				DCSConfig dcsConfig = await DCSConfig.GetConfigAsync();
				if (!dcsConfig.IsBasicDataInitialized)
				{
					IBasicDataDetectModule basicDataDetectModule = DCSService.GetDetectModule<IBasicDataDetectModule>();
					if (basicDataDetectModule != null && this._appConfig != null && this._userConfig != null)
					{
						await basicDataDetectModule.InitAsync(this._appConfig, this._userConfig);
						dcsConfig.IsBasicDataInitialized = true;
						await DCSConfig.UpdateConfigAsync(dcsConfig);
						await ((IDetectModule)basicDataDetectModule).TrySerializeAvroDataToFileAync();
					}
				}
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[VMGenreal] ViewLoaded collect bigdata failed.\r\n{0}", ex), null, true);
			}
		}

		public async void OnViewUnloaded()
		{
			// Removing a freshly created delegate works because delegate equality compares the
			// target object and the method.
			ConfigService.UserConfigChanged -= new EventHandler(this.ConfigService_UserConfigChanged);
			try
			{
				// Requires all four objects to be non-null. The user config is compared with
				// IsGeneralEquals and the app config with Equals, and a report is sent only if
				// either differs.
				if (this._userConfigBackup != null && this._userConfig != null && this._appConfigBackup != null && this._appConfig != null && (!this._userConfigBackup.IsGeneralEquals(this._userConfig) || !this._appConfigBackup.Equals(this._appConfig)))
				{
					IBasicDataDetectModule basicDataDetectModule = DCSService.GetDetectModule<IBasicDataDetectModule>();
					if (basicDataDetectModule != null)
					{
						await basicDataDetectModule.ChangeAsync(this._appConfig, this._userConfig);
						await ((IDetectModule)basicDataDetectModule).TrySerializeAvroDataToFileAync();
					}
				}
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[VMGeneral] OnViewUnloaded failed.\r\n{0}", ex), null, true);
			}
		}

		/// <summary>
		/// Handles config changes made elsewhere. It writes the backing field directly so the
		/// setter does not save again or toggle the window.
		/// </summary>
		private void ConfigService_UserConfigChanged(object sender, EventArgs e)
		{
			this._isOpenSuspensionWindow = this._userConfig.IsOpenSuspensionWindow;
			base.RaisePropertyChanged("IsOpenSuspensionWindow");
		}

		/// <summary>
		/// Assigns backing fields rather than properties so no save or side effect fires.
		/// IsShowAutoShowVirtualKeyboard goes through its setter, which only raises a notification.
		/// Throws if either config is null.
		/// </summary>
		private void InitUserSetting()
		{
			this._autoShowVirtualKeyboard = this._userConfig.AutoShowVirtualKeyboard;
			this.IsShowAutoShowVirtualKeyboard = SystemInfo.IsSupportTouch;
			this._startWithWindows = this._appConfig.StartWithWindows;
			this._enableSound = this._userConfig.EnableSound;
			this._showGamepadWhenControllerAttached = this._userConfig.ShowGamepadWhenControllerAttached;
			this._runKelInSystemtrayWhenSystemStart = this._appConfig.MinimizeToSystemTray;
			this._launchKelWhenControllerConnected = this._userConfig.LaunchKelWhenControllerConnected;
			this._isOpenSuspensionWindow = this._userConfig.IsOpenSuspensionWindow;
		}

		/// <summary>
		/// Marks the settings unavailable and clears the backup before fetching, so toggles made
		/// during the fetch are not saved. An exception becomes a response with Exception status,
		/// so the single status check covers both failure paths.
		/// </summary>
		public async void LoadGameStoreSettings()
		{
			this.IsGameStoreSettingsAvailable = false;
			this._gameStoreSettingsBackup = null;
			IGameStoreResponse<UserSettings> gameStoreResponse = new GameStoreResponse<UserSettings>();
			try
			{
				gameStoreResponse = await this._gameStoreClient.GetUserSettingsAsync(true);
			}
			catch (Exception ex)
			{
				gameStoreResponse.Description = ex.ToString();
				gameStoreResponse.Status = GameStoreResponseStatuses.Exception;
				UtilityHelper.PrintLog(string.Format("[Setting] [Genreal] GetUserSettingsAsync failed.\r\n{0}", ex), null, true);
			}
			if (gameStoreResponse.Status == GameStoreResponseStatuses.Success)
			{
				UserSettings data = gameStoreResponse.Data;
				// The property is set while the backup is still null (it was cleared above), so
				// SaveGameStoreSettings returns at once and the loaded value is not sent back.
				this.IsEnableWishlistNotification = data.IsEnableWishlistNotification;
				this._gameStoreSettingsBackup = data;
				this.IsGameStoreSettingsAvailable = true;
			}
		}

		/// <summary>
		/// Sends the wishlist flag only when it differs from the server copy. The backup is edited
		/// in place before the call. For example, if the server copy is true and the user clears
		/// the option, false is sent. If that update fails, both the backup and the property go
		/// back to true, and the setter's call back here returns because the values now match.
		/// </summary>
		public async void SaveGameStoreSettings()
		{
			UserSettings gameStoreSettingsBackup = this._gameStoreSettingsBackup;
			if (gameStoreSettingsBackup == null)
			{
				return;
			}
			if (gameStoreSettingsBackup.IsEnableWishlistNotification == this.IsEnableWishlistNotification)
			{
				return;
			}
			this.IsGameStoreSettingsAvailable = false;
			bool previousIsEnableWishlistNotification = gameStoreSettingsBackup.IsEnableWishlistNotification;
			gameStoreSettingsBackup.IsEnableWishlistNotification = this.IsEnableWishlistNotification;
			IGameStoreResponse gameStoreResponse = new GameStoreResponse();
			try
			{
				gameStoreResponse = await this._gameStoreClient.UpdateUserSettingsAsync(gameStoreSettingsBackup);
			}
			catch (Exception ex)
			{
				gameStoreResponse.Description = ex.ToString();
				gameStoreResponse.Status = GameStoreResponseStatuses.Exception;
				UtilityHelper.PrintLog(string.Format("[ThirdpartWihlistSync] GetUserSettingsAsync failed.\r\n{0}", ex), null, true);
			}
			if (gameStoreResponse.Status == GameStoreResponseStatuses.Success)
			{
				this.CollectChangeDealsSetting(this.IsEnableWishlistNotification);
			}
			else
			{
				gameStoreSettingsBackup.IsEnableWishlistNotification = previousIsEnableWishlistNotification;
				this.IsEnableWishlistNotification = previousIsEnableWishlistNotification;
			}
			this.IsGameStoreSettingsAvailable = true;
		}

		/// <summary>
		/// Lets property setters start a save without awaiting it.
		/// </summary>
		private async void SaveUserConfig()
		{
			await ConfigService.SaveUserConfigAsync(this._userConfig);
		}

		private void CollectChangeDealsSetting(bool isEnableWishlistNotification)
		{
			try
			{
				// Any failure here, including a missing module, is logged and not rethrown, so an
				// update that already succeeded is unaffected.
				DCSService.GetDetectModule<IDealsDetectModule>().ChangeSetting(isEnableWishlistNotification);
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[VMGeneral] CollectChangeDealsSetting failed.\r\n{0}", ex), null, true);
			}
		}
	}
}
