/*
 * Exposes each view model, and one store client, as a static read-only property whose getter asks
 * the shared Ninject kernel in KernelLoader.Kernel for that type on every read. No field stores a
 * result, so whether a read returns one shared object or a new one depends only on the kernel's
 * bindings, which this class does not set up. The kernel must be ready before any getter runs.
 * Properties are grouped into regions by screen area.
 */
using Ninject;
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.Community;
using Ixtelin.Evnelia.ViewModel.Games;
using Ixtelin.Evnelia.ViewModel.GameCast;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.ViewModel.SSO;
using Ixtelin.Evnelia.ViewModel.Settings;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.Evnelia.ViewModel.VR;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// The class holds no instance state and every member is static, so an instance of it only
    /// offers another way to reach the same static getters.
    /// </summary>
    public class ViewModelLocator
    {
        #region Shared VM
        /// <summary>
        /// Common progress view
        /// </summary>
        public static VMProgressView ProgressViewVM
        {
            // Each read calls Kernel.Get again; whether two reads return the same VMProgressView
            // depends on the binding's scope, so callers should not count on a shared object from
            // this getter alone.
            get { return KernelLoader.Kernel.Get<VMProgressView>(); }
        }

        /// <summary>
        /// Common dialogwindow
        /// </summary>
        public static VMDialogWindow DialogWindowVM
        {
            // Get<T> is Ninject's generic resolve extension; for a concrete class such as
            // VMDialogWindow with no explicit binding, Ninject can self-bind and build it,
            // injecting the constructor arguments it can resolve.
            get { return KernelLoader.Kernel.Get<VMDialogWindow>(); }
        }

        /// <summary>
        /// Crop image
        /// </summary>
        public static VMCropImage CropPictureVM
        {
            // Resolution builds VMCropImage's whole constructor dependency graph unless a scope
            // already holds an instance; a dependency the kernel cannot supply raises a Ninject
            // ActivationException here on read, not when the kernel is created.
            get { return KernelLoader.Kernel.Get<VMCropImage>(); }
        }

        /// <summary>
        /// Main Window
        /// </summary>
        public static VMMainWindow MainWindowVM
        {
            // Any state shared between the main window and code reading this property relies on
            // the kernel handing back the same object; this getter adds no caching of its own.
            get { return KernelLoader.Kernel.Get<VMMainWindow>(); }
        }

        /// <summary>
        /// Main navigation
        /// </summary>
        public static VMMainNavigation MainNavigationVM
        {
            get
            {
                // Written across several lines but it does the same kernel lookup as the one-line
                // getters.
                return KernelLoader.Kernel.Get<VMMainNavigation>();
            }
        }

        /// <summary>
        /// Kept in the shared region beside the window and navigation view models, and resolved the
        /// same way, with a fresh kernel lookup on each read.
        /// </summary>
        public static VMSignUpOrLogin SignUpOrLoginVM
        {
            get { return KernelLoader.Kernel.Get<VMSignUpOrLogin>(); }
        }

        /// <summary>
        /// VMExceptionHandle is built only when first read, so if the kernel cannot construct it,
        /// the failure is raised at the read, inside whatever code was handling the original error.
        /// </summary>
        public static VMExceptionHandle ExceptionHandleVM
        {
            get { return KernelLoader.Kernel.Get<VMExceptionHandle>(); }
        }

        public static VMGoOfflineModel GoOfflineModelVM
        {
            // The property name adds VM after the type name, which already ends in Model; callers
            // use the property name as written.
            get { return KernelLoader.Kernel.Get<VMGoOfflineModel>(); }
        }

        public static VMApplicationBar ApplicationBarVM
        {
            // Resolved on demand like the others; nothing here ties the application bar to the
            // main window view model.
            get { return KernelLoader.Kernel.Get<VMApplicationBar>(); }
        }
        #endregion

        #region Game VM
        /// <summary>
        /// Game navigation
        /// </summary>
        public static VMGamesNavigation GamesNavigationVM
        {
            // Each navigation property in the regions below resolves its own type, and nothing in
            // this class links a navigation view model to the page view models listed after it.
            get { return KernelLoader.Kernel.Get<VMGamesNavigation>(); }
        }

        /// <summary>
        /// All client games
        /// </summary>
        public static VMGameBox GameBoxVM
        {
            // The summary's "all client games" describes VMGameBox; the getter only resolves it
            // and does not load or filter any games.
            get { return KernelLoader.Kernel.Get<VMGameBox>(); }
        }

        /// <summary>
        /// Add game
        /// </summary>
        public static VMAddGameNew AddGameVM
        {
            // AddGameVM resolves VMAddGameNew, so callers depend on the property name; swapping
            // the returned type leaves them untouched, while renaming the property does not.
            get { return KernelLoader.Kernel.Get<VMAddGameNew>(); }
        }

        /// <summary>
        /// Edit game
        /// </summary>
        public static VMEditGame EditGameVM
        {
            get { return KernelLoader.Kernel.Get<VMEditGame>(); }
        }

        /// <summary>
        /// EditGameCoverArt and CropGameCoverArt drop the VM suffix the other property names carry,
        /// but they still return view models, VMEditCoverArt and VMCropCoverArt.
        /// </summary>
        public static VMEditCoverArt EditGameCoverArt
        {
            get { return KernelLoader.Kernel.Get<VMEditCoverArt>(); }
        }

        /// <summary>
        /// Crop cover art
        /// </summary>
        public static VMCropCoverArt CropGameCoverArt
        {
            get { return KernelLoader.Kernel.Get<VMCropCoverArt>(); }
        }

        /// <summary>
        /// Boost and Restore progress
        /// </summary>
        public static VMBoostAndRestoreProgress BoostAndRestoreProgressVM
        {
            // The progress view model and the balloon tip view model are resolved independently;
            // any link between them lives in those types or their bindings, not here.
            get { return KernelLoader.Kernel.Get<VMBoostAndRestoreProgress>(); }
        }

        /// <summary>
        /// Boost and Restore balloon tip
        /// </summary>
        public static VMRestoreProgressBalloonTip RestoreProgressBalloonTipVM
        {
            get { return KernelLoader.Kernel.Get<VMRestoreProgressBalloonTip>(); }
        }

        /// <summary>
        /// Game detail
        /// </summary>
        public static GameStore.VMGameDetail GameDetailVM
        {
            // Inside namespace Ixtelin.Evnelia.ViewModel, the GameStore qualifier names the
            // Ixtelin.Evnelia.ViewModel.GameStore namespace; GameStoreGameDetailVM resolves this
            // same type, so both names go through one binding.
            get { return KernelLoader.Kernel.Get<GameStore.VMGameDetail>(); }
        }

        /// <summary>
        /// SysTray
        /// </summary>
        public static VMSystemTrayWindow SystemTrayWindowVM
        {
            // Resolved on read like the rest; the getter does not create or show any window or
            // tray icon.
            get { return KernelLoader.Kernel.Get<VMSystemTrayWindow>(); }
        }

        public static VMLocalStreaming LocalStreamingVM
        {
            // Sits in the games region with no summary; it resolves VMLocalStreaming through the
            // same kernel lookup.
            get { return KernelLoader.Kernel.Get<VMLocalStreaming>(); }
        }

        #endregion

        #region GameCast VM
        /// <summary>
        /// GameCast navigation
        /// </summary>
        public static VMGameCastNavigation GameCastNavigationVM
        {
            // These GameCast property names put GameCast before short type names such as VMPreview
            // and VMStream, which keeps them apart from similarly named members elsewhere in this
            // class.
            get { return KernelLoader.Kernel.Get<VMGameCastNavigation>(); }
        }

        public static VMPreview GameCastPreviewVM
        {
            get { return KernelLoader.Kernel.Get<VMPreview>(); }
        }
        public static VMInGame GameCastInGameVM
        {
            // VMInGame and VMPreview are separate types, each resolved on its own read.
            get { return KernelLoader.Kernel.Get<VMInGame>(); }
        }
        public static VMRecordings GameCastRecordingsVM
        {
            get { return KernelLoader.Kernel.Get<VMRecordings>(); }
        }
        public static VMShortcutKeys GameCastShortcutKeysVM
        {
            get { return KernelLoader.Kernel.Get<VMShortcutKeys>(); }
        }
        public static VMStream GameCastStreamVM
        {
            get { return KernelLoader.Kernel.Get<VMStream>(); }
        }

        public static VMWebcam GameCastWebcamVM
        {
            get { return KernelLoader.Kernel.Get<VMWebcam>(); }
        }

        public static VMCapture GameCastCaptureVM
        {
            get { return KernelLoader.Kernel.Get<VMCapture>(); }
        }

        /// <summary>
        /// GameCastFpsVM resolves VMFpsIngame and FpsVM in the utilities region resolves VMFps;
        /// they are different types and share nothing through this class.
        /// </summary>
        public static VMFpsIngame GameCastFpsVM
        {
            get { return KernelLoader.Kernel.Get<VMFpsIngame>(); }
        }

        public static VMRecordingViewer GameCastRecordingViewerVM
        {
            get { return KernelLoader.Kernel.Get<VMRecordingViewer>(); }
        }

        public static VMEditImage GameCastEditImageVM
        {
            get { return KernelLoader.Kernel.Get<VMEditImage>(); }
        }

        /// <summary>
        /// The upgrade ad and the upgrade purchase are separate view model types, VMUpgradeToProAd
        /// and VMUpgradeToProBuy, resolved independently.
        /// </summary>
        public static VMUpgradeToProAd GameCastUpgradeToProAdVM
        {
            get { return KernelLoader.Kernel.Get<VMUpgradeToProAd>(); }
        }

        public static VMUpgradeToProBuy GameCastUpgradeToProBuyVM
        {
            get { return KernelLoader.Kernel.Get<VMUpgradeToProBuy>(); }
        }

        public static VMTutorial GameCastTutorialVM
        {
            get { return KernelLoader.Kernel.Get<VMTutorial>(); }
        }

        /// <summary>
        /// The type is spelled VMGamecastMedias with a lower-case c, while the property uses
        /// GameCast; references must match each spelling exactly.
        /// </summary>
        public static VMGamecastMedias GameCastIngameMediasVM
        {
            get { return KernelLoader.Kernel.Get<VMGamecastMedias>(); }
        }

        public static VMGamecastSwitchTip GameCastSwitchTipVM
        {
            get { return KernelLoader.Kernel.Get<VMGamecastSwitchTip>(); }
        }

        public static VMProSuspendedInfo GameCastProSuspendedVM
        {
            get { return KernelLoader.Kernel.Get<VMProSuspendedInfo>(); }
        }

        /// <summary>
        /// Last GameCast member; like the others it adds nothing beyond the kernel lookup.
        /// </summary>
        public static VMUpgrading GameCastUpgradingVM
        {
            get { return KernelLoader.Kernel.Get<VMUpgrading>(); }
        }

        #endregion

        #region SSO VM
        /// <summary>
        /// These account view models are resolved independently of SignUpOrLoginVM in the shared
        /// region.
        /// </summary>
        public static VMCreateAccount CreateAccountVM
        {
            get { return KernelLoader.Kernel.Get<VMCreateAccount>(); }
        }

        public static VMLogin LoginVM
        {
            get { return KernelLoader.Kernel.Get<VMLogin>(); }
        }

        public static VMLicenseAgreement LicenseAgreementVM
        {
            get { return KernelLoader.Kernel.Get<VMLicenseAgreement>(); }
        }

        public static VMCreateAccountSucceedTip CreateAccountSucceedTipVM
        {
            get { return KernelLoader.Kernel.Get<VMCreateAccountSucceedTip>(); }
        }

        #endregion

        #region Utility VM
        /// <summary>
        /// Utility navigation
        /// </summary>
        public static VMUtilitiesNavigation UtilitiesNavigationVM
        {
            // Start of the utilities region; every property here resolves a view model type
            // directly, with no parameters passed to the kernel.
            get { return KernelLoader.Kernel.Get<VMUtilitiesNavigation>(); }
        }

        /// <summary>
        /// Boost
        /// </summary>
        public static VMBoost BoostVM
        {
            get { return KernelLoader.Kernel.Get<VMBoost>(); }
        }

        /// <summary>
        /// Diagnose
        /// </summary>
        public static VMDiagnose DiagnoseVM
        {
            get { return KernelLoader.Kernel.Get<VMDiagnose>(); }
        }

        /// <summary>
        /// Tweak
        /// </summary>
        public static VMTweak TweakVM
        {
            get { return KernelLoader.Kernel.Get<VMTweak>(); }
        }

        /// <summary>
        /// Defrag
        /// </summary>
        public static VMDefrag DefragVM
        {
            get { return KernelLoader.Kernel.Get<VMDefrag>(); }
        }

        /// <summary>
        /// Drivers
        /// </summary>
        public static VMDrivers DriversVM
        {
            get { return KernelLoader.Kernel.Get<VMDrivers>(); }
        }

        /// <summary>
        /// FPS
        /// </summary>
        public static VMFps FpsVM
        {
            get { return KernelLoader.Kernel.Get<VMFps>(); }
        }

        /// <summary>
        /// SaveGames
        /// </summary>
        public static VMSaveGames SaveGamesVM
        {
            // The save-game view model and the dialog tip view models that follow are separate
            // types; a shared object exists between them only if the kernel's bindings provide
            // one.
            get { return KernelLoader.Kernel.Get<VMSaveGames>(); }
        }

        /// <summary>
        /// SyncSaveGamesConflictTip
        /// </summary>
        public static VMSyncSaveGamesConflictTip SyncSaveGamesConflictTipVM
        {
            get { return KernelLoader.Kernel.Get<VMSyncSaveGamesConflictTip>(); }
        }

        /// <summary>
        /// UnlinkCloundAccountTip
        /// </summary>
        public static VMUnlinkCloundAccountTip UnlinkCloundAccountTipVM
        {
            // Both the property and the type keep the spelling UnlinkCloundAccountTip; code that
            // refers to either must use that exact spelling.
            get { return KernelLoader.Kernel.Get<VMUnlinkCloundAccountTip>(); }
        }

        /// <summary>
        /// ChangeCloudAccountTip
        /// </summary>
        public static VMChangeCloudAccountTip ChangeCloudAccountTipVM
        {
            get { return KernelLoader.Kernel.Get<VMChangeCloudAccountTip>(); }
        }

        /// <summary>
        /// SyncingGameSaveTip
        /// </summary>
        public static VMSyncingGameSaveTip SyncingGameSaveTipVM
        {
            get { return KernelLoader.Kernel.Get<VMSyncingGameSaveTip>(); }
        }

        /// <summary>
        /// SaveGameLocationSetting
        /// </summary>
        public static VMSaveGameLocationSetting SaveGameLocationSettingVM
        {
            get { return KernelLoader.Kernel.Get<VMSaveGameLocationSetting>(); }
        }

        /// <summary>
        /// SaveGamesMigrate
        /// </summary>
        public static VMSaveGamesMigrate SaveGamesMigrateVM
        {
            get { return KernelLoader.Kernel.Get<VMSaveGamesMigrate>(); }
        }

        /// <summary>
        /// GameSaveDeleteTip
        /// </summary>
        public static VMGameSaveDeleteTip GameSaveDeleteTipVM
        {
            // A type resolved like its neighbours; no deletion takes place in this getter.
            get { return KernelLoader.Kernel.Get<VMGameSaveDeleteTip>(); }
        }

        /// <summary>
        /// UnlinkAndSwitchCloudTip
        /// </summary>
        public static VMUnlinkAndSwitchCloudTip UnlinkAndSwitchCloudTipVM
        {
            get { return KernelLoader.Kernel.Get<VMUnlinkAndSwitchCloudTip>(); }
        }

        #endregion

        #region Community VM
        /// <summary>
        /// Community navigation
        /// </summary>
        public static VMCommunityNavigation CommunityNavigationVM
        {
            // Start of the community region; the resolution pattern is unchanged.
            get { return KernelLoader.Kernel.Get<VMCommunityNavigation>(); }
        }

        /// <summary>
        /// Screenshot
        /// </summary>
        public static VMScreenshot ScreenshotVM
        {
            get { return KernelLoader.Kernel.Get<VMScreenshot>(); }
        }

        /// <summary>
        /// Picture viewer
        /// </summary>
        public static VMPictureViewer PictureViewerVM
        {
            get { return KernelLoader.Kernel.Get<VMPictureViewer>(); }
        }

        /// <summary>
        /// Video capture
        /// </summary>
        public static VMVideoCapture VideoCaptureVM
        {
            get { return KernelLoader.Kernel.Get<VMVideoCapture>(); }
        }

        /// <summary>
        /// Video player
        /// </summary>
        public static VMVideoPlayer VideoPlayerVM
        {
            get { return KernelLoader.Kernel.Get<VMVideoPlayer>(); }
        }

        /// <summary>
        /// Publish
        /// </summary>
        public static VMPublish PublishVM
        {
            get { return KernelLoader.Kernel.Get<VMPublish>(); }
        }

        /// <summary>
        /// Delete Community File
        /// </summary>
        public static VMDeleteCommunityFileTip DeleteCommunityFileTipVM
        {
            // Resolving the tip's view model does not delete any file.
            get { return KernelLoader.Kernel.Get<VMDeleteCommunityFileTip>(); }
        }

        /// <summary>
        /// Share Indicator Group
        /// </summary>
        public static VMShareIndicatorGroup ShareIndicatorGroupVM
        {
            get { return KernelLoader.Kernel.Get<VMShareIndicatorGroup>(); }
        }

        /// <summary>
        /// Facebook Indicator
        /// </summary>
        public static VMFacebookShareIndicatorItem FacebookShareIndicatorItemVM
        {
            get { return KernelLoader.Kernel.Get<VMFacebookShareIndicatorItem>(); }
        }

        /// <summary>
        /// YouTube Indicator
        /// </summary>
        public static VMYouTubeShareIndicatorItem YouTubeShareIndicatorItemVM
        {
            get { return KernelLoader.Kernel.Get<VMYouTubeShareIndicatorItem>(); }
        }

        /// <summary>
        /// Twitter Indicator
        /// </summary>
        public static VMTwitterShareIndicatorItem TwitterIndicatorItemVM
        {
            // TwitterIndicatorItemVM omits the Share part kept in the Facebook and YouTube
            // property names, although its type is VMTwitterShareIndicatorItem.
            get { return KernelLoader.Kernel.Get<VMTwitterShareIndicatorItem>(); }
        }

        public static VMShareFileBalloonTip ShareFileBalloonTipVM
        {
            get { return KernelLoader.Kernel.Get<VMShareFileBalloonTip>(); }
        }

        #endregion

        /// <summary>
        /// The only member outside a region and the only one typed as an interface; Ninject cannot
        /// self-bind an interface, so reading this throws an ActivationException unless the kernel
        /// has a binding for IGameStoreClientEx.
        /// </summary>
        public static IGameStoreClientEx GameStoreClientEx
        {
            get { return KernelLoader.Kernel.Get<IGameStoreClientEx>(); }
        }

        #region GameStore VM
        /// <summary>
        /// Start of the store region, whose property names add GameStore in front of short type
        /// names such as VMLatest.
        /// </summary>
        public static VMGameStoreNavigation GameStoreNavigationVM
        {
            get { return KernelLoader.Kernel.Get<VMGameStoreNavigation>(); }
        }

        public static VMLatest GameStoreLatestVM
        {
            get { return KernelLoader.Kernel.Get<VMLatest>(); }
        }

        public static VMAllPromotions GameStoreAllPromotionsVM
        {
            get { return KernelLoader.Kernel.Get<VMAllPromotions>(); }
        }

        public static VMWishlist GameStoreWishListVM
        {
            get { return KernelLoader.Kernel.Get<VMWishlist>(); }
        }

        public static VMRecommended GameStoreRecommendedVM
        {
            get { return KernelLoader.Kernel.Get<VMRecommended>(); }
        }

        /// <summary>
        /// Resolves the same type as GameDetailVM in the games region: two property names, one type
        /// and one binding.
        /// </summary>
        public static GameStore.VMGameDetail GameStoreGameDetailVM
        {
            get { return KernelLoader.Kernel.Get<GameStore.VMGameDetail>(); }
        }

        public static VMComments GameStoreCommentsVM
        {
            get { return KernelLoader.Kernel.Get<VMComments>(); }
        }

        public static VMScreenshots GameStoreScreenshotsVM
        {
            get { return KernelLoader.Kernel.Get<VMScreenshots>(); }
        }

        public static VMReplyComment GameStoreReplyCommentVM
        {
            get { return KernelLoader.Kernel.Get<VMReplyComment>(); }
        }

        public static VMWriteReview GameStoreWriteReviewVM
        {
            get { return KernelLoader.Kernel.Get<VMWriteReview>(); }
        }
        public static VMComparePrices GameStoreComparePricesVM
        {
            get { return KernelLoader.Kernel.Get<VMComparePrices>(); }
        }
        public static VMBundlePrices GameStoreBundlePricesVM
        {
            get { return KernelLoader.Kernel.Get<VMBundlePrices>(); }
        }
        /// <summary>
        /// VMAllGames is a separate type from VMGameBox in the games region, despite the similar
        /// naming.
        /// </summary>
        public static VMAllGames GameStoreAllGamesVM
        {
            get { return KernelLoader.Kernel.Get<VMAllGames>(); }
        }

        public static VMNotInterested GameStoreNotInterestedVM
        {
            get { return KernelLoader.Kernel.Get<VMNotInterested>(); }
        }

        /// <summary>
        /// The spellings Thirdpart and Permession here and below belong to the type and property
        /// names as written and must be matched exactly.
        /// </summary>
        public static VMThirdpartPlatLogin GameStoreThirdpartLoginVM
        {
            get { return KernelLoader.Kernel.Get<VMThirdpartPlatLogin>(); }
        }


        public static VMThirdpartWishlistSync GameStoreThirdpartWishlistSyncVM
        {
            get { return KernelLoader.Kernel.Get<VMThirdpartWishlistSync>(); }
        }


        public static VMWishlistSyncNoPermessionTip GameStoreWishlistSyncNoPermessionTipVM
        {
            get { return KernelLoader.Kernel.Get<VMWishlistSyncNoPermessionTip>(); }
        }

        #endregion

        #region VR VM
        /// <summary>
        /// Start of the VR region; four view models resolved the same way.
        /// </summary>
        public static VMVRNavigation VRNavigationVM
        {
            get { return KernelLoader.Kernel.Get<VMVRNavigation>(); }
        }

        public static VMFeatured FeaturedVM
        {
            get { return KernelLoader.Kernel.Get<VMFeatured>(); }
        }

        public static VMAllVR AllVRVM
        {
            get { return KernelLoader.Kernel.Get<VMAllVR>(); }
        }

        public static VMMyDevices MyDevicesVM
        {
            get { return KernelLoader.Kernel.Get<VMMyDevices>(); }
        }
        #endregion

        #region Settings VM
        /// <summary>
        /// Start of the settings region; each getter resolves one settings page or dialog view
        /// model.
        /// </summary>
        public static VMSettingsNavigation SettingsNavigationVM
        {
            get { return KernelLoader.Kernel.Get<VMSettingsNavigation>(); }
        }

        public static VMGeneral GeneralVM
        {
            get { return KernelLoader.Kernel.Get<VMGeneral>(); }
        }

        public static VMAccounts AccountsVM
        {
            get { return KernelLoader.Kernel.Get<VMAccounts>(); }
        }

        public static VMProfile ProfileVM
        {
            get { return KernelLoader.Kernel.Get<VMProfile>(); }
        }

        public static VMAbout AboutVM
        {
            get { return KernelLoader.Kernel.Get<VMAbout>(); }
        }

        public static VMChangePassword ChangePasswordVM
        {
            // The getter only resolves VMChangePassword; it neither reads nor passes any password.
            get { return KernelLoader.Kernel.Get<VMChangePassword>(); }
        }

        public static VMSubmitFeedback SubmitFeedbackVM
        {
            get { return KernelLoader.Kernel.Get<VMSubmitFeedback>(); }
        }

        public static VMNewUpdateTip NewUpdateTipVM
        {
            get { return KernelLoader.Kernel.Get<VMNewUpdateTip>(); }
        }

        public static VMEditClient EditClientVM
        {
            get { return KernelLoader.Kernel.Get<VMEditClient>(); }
        }

        /// <summary>
        /// VMEditClient and VMClientManager are separate types; any list shared between them comes
        /// from their own code or bindings.
        /// </summary>
        public static VMClientManager ClientManagerVM
        {
            get { return KernelLoader.Kernel.Get<VMClientManager>(); }
        }
        #endregion

        /// <summary>
        /// Outside every region, but resolved in the same way: a fresh kernel lookup on each read.
        /// </summary>
        public static VMPromotionVersionUpdateNotification PromotionVersionUpdateNotificationVM
        {
            get { return KernelLoader.Kernel.Get<VMPromotionVersionUpdateNotification>(); }
        }

    }
}
