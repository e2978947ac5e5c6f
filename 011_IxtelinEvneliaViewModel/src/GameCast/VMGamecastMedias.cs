/*
 * Gives GameCast one place to list captured media, sign in to Facebook, YouTube and Twitter, and
 * start or cancel uploads. Each Share method first rejects the request if the same file and
 * command type is already listed in the ShareIndicatorGroupVM entry of DataRepository.Default, if
 * manual offline mode is on, or if the file is missing. It then hands a share-info object to an
 * indicator view model from ViewModelLocator and starts it. The indicator's progress and
 * completion events are re-raised through this class's own events until the share completes or is
 * cancelled.
 */
namespace Ixtelin.Evnelia.ViewModel.GameCast {
    using Ixtelin.Evnelia.Model;
    using Ixtelin.Evnelia.Model.Community;
    using Ixtelin.Evnelia.Model.FPS;
    using Ixtelin.Evnelia.Model.System;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.Community;
    using Ixtelin.Evnelia.Services.System;
    using Ixtelin.Evnelia.ViewModel.Community;
    using Ixtelin.SNS;
    using Ixtelin.WPF.Library.MVVM;
    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.Component.FPSServiceEx;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using MessageBox = System.Windows.MessageBox;
    using TabControl = System.Windows.Controls.TabControl;

    public class VMGamecastMedias : IGamecastMedias
    {
        /// <summary>
        /// The three clients are created once in the constructor for the current user account. Only
        /// the Twitter client is ever replaced, in GetTwitterLoginUri.
        /// </summary>
        private FacebookClient _facebookClient;
        private YoutubeClient _youtubeClient;
        private TwitterClient _twitterClient;
        /// <summary>
        /// Set while a Twitter login URI request is being awaited, so overlapping calls get null
        /// instead of starting a second request.
        /// </summary>
        private bool isGettingGetTwitterLoginUri = false;

        public string ConfigDirectory
        {
            get
            {
                return Ixtelin.Evnelia.Services.System.ConstantResource.ConfigDirectory;
            }
        }

        public VMGamecastMedias()
        {
            #region Initial SNSClients

            _facebookClient = new FacebookClient(ConstantResource.CurrentUserAccount,
                ConstantResource.FacebookApplicationKey,
                ConstantResource.FacebookApplicationSecret,
                ConstantResource.FacebookCallback);

            _youtubeClient = new YoutubeClient(ConstantResource.CurrentUserAccount,
                ConstantResource.YoutubeCustomKey,
                ConstantResource.YoutubeCustomSecret,
                ConstantResource.YoutubeDevelopKey,
                ConstantResource.YoutubeCallback);

            _twitterClient = new TwitterClient(ConstantResource.CurrentUserAccount,
                ConstantResource.TwitterCustomKey,
                ConstantResource.TwitterCustomSecret);

            #endregion
        }

        /// <summary>
        /// Raised with an indicator item's share info whenever that item reports progress; the
        /// Facebook, YouTube and Twitter indicators all forward through this one event.
        /// </summary>
        public event EventHandler<ShareFileInfoBase> OnShareProcessChaged;

        public event EventHandler<ShareFileInfoBase> OnShareProcessComplete;

        /// <summary>
        /// An empty gameName is passed to MediaFileService unchanged.
        /// </summary>
        public IEnumerable<MediaFileInfo> GetRecordingFiles(string gameName = "", MediaTypes type = MediaTypes.All)
        {
            var mediaFileDirectory = FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory;

            var imageExtension = VMRecordings.imageExtension;
            var videoExtension = VMRecordings.videoExtension;

            // Emptying one extension list narrows the result: Video keeps only video extensions,
            // Picture keeps only image extensions, and All keeps both lists from VMRecordings.
            if (type == MediaTypes.Video)
            {
                imageExtension = new string[] { };
            }
            else if (type == MediaTypes.Picture)
            {
                videoExtension = new string[] { };
            }

            return MediaFileService.GetRecordingFiles(mediaFileDirectory, imageExtension, videoExtension, gameName);
        }

        public async Task<bool> IsTwitterTokenTimeout()
        {
            return await (_twitterClient as SNSClient).IsTokenTimeout();
        }

        public async Task<Uri> GetTwitterLoginUri()
        {

            // A call made while an earlier one is still awaiting returns null at once.
            if (isGettingGetTwitterLoginUri)
                return null;

            isGettingGetTwitterLoginUri = true;
            try
            {
                var uri = await (_twitterClient as SNSClient).GetLoginUriAsync();

                // When no URI comes back, the Twitter client is replaced with a newly constructed
                // one, so the next attempt starts from new client state.
                if (uri == null)
                {
                    _twitterClient = new Ixtelin.SNS.TwitterClient(ConstantResource.CurrentUserAccount,
                        ConstantResource.TwitterCustomKey,
                        ConstantResource.TwitterCustomSecret);
                }

                isGettingGetTwitterLoginUri = false;

                return uri;
            }
            catch
            {
                isGettingGetTwitterLoginUri = false;
                return null;
            }
        }

        public async Task<AuthResults> SetTwitterToken(Uri feedbackFragment)
        {
            // The login result has three states: null maps to None, true to Succeed and false to
            // Failed.
            var result = await (_twitterClient as SNSClient).AnalyseLoginResultAsync(feedbackFragment, "");

            if (result != null)
            {
                if (result == true)
                    return AuthResults.Succeed;

                return AuthResults.Failed;
            }

            return AuthResults.None;
        }

        /// <summary>
        /// Posts through the current Twitter client, which may be the replacement created in
        /// GetTwitterLoginUri.
        /// </summary>
        public async Task<bool> ShareTextToTwitter(string content)
        {
            return await (_twitterClient as SNSClient).PostTextAsync(content);
        }


        public async Task<bool> IsFacebookTokenTimeout()
        {
            return await (_facebookClient as SNSClient).IsTokenTimeout();
        }

        public async Task<bool> IsYoutubeTokenTimeout()
        {
            return await (_youtubeClient as SNSClient).IsTokenTimeout();
        }

        public Uri GetFacebookLoginUri()
        {
            return (_facebookClient as SNSClient).GetLoginUri();
        }

        public Uri GetYoutubeLoginUri()
        {
            return (_youtubeClient as SNSClient).GetLoginUri();
        }

        public AuthResults SetFacebookToken(Uri feedbackFragment)
        {
            var result = (_facebookClient as SNSClient).AnalyseLoginResult(feedbackFragment, "");

            if (result != null)
            {
                if (result == true)
                    return AuthResults.Succeed;
                else
                {
                    // A false result whose query string contains "user_denied" is reported as
                    // Canceled rather than Failed.
                    if (feedbackFragment.Query.Contains("user_denied"))
                    {
                        return AuthResults.Canceled;
                    }

                    return AuthResults.Failed;
                }
            }

            return AuthResults.None;
        }

        public AuthResults SetYoutubeToken(Uri feedbackFragment, string documentTitle)
        {
            // Unlike the Facebook and Twitter results, the YouTube result is analysed with the
            // page title passed in by the caller.
            var result = (_youtubeClient as SNSClient).AnalyseLoginResult(feedbackFragment, documentTitle);

            if (result != null)
            {
                if (result == true)
                    return AuthResults.Succeed; 

                return AuthResults.Failed;
            }

            return AuthResults.None;
        }

        /// <summary>
        /// Returns true once the upload has been started. The outcome arrives later through
        /// OnShareProcessComplete.
        /// </summary>
        public bool ShareMediaToFaceBook(string name, string fullPath, string title, string description, ShareCommandType type)
        {
            // Only an exact match on path and command type is refused, so the same file can have
            // one picture share and one video share running at once.
            var item = this.GetSharingCurrentFile(type, fullPath);
            if (item != null)
            {
                return false;
            }

            // The checks run in a fixed order: duplicate share, manual offline mode, then file
            // existence. Any failure returns false before anything is subscribed.
            if (!this.CheckNetworkConnected()) return false;

            if (!File.Exists(fullPath)) return false;

            // Each '#' is percent-encoded, so a description of "#speedrun" is sent as
            // "%23speedrun".
            string desc = description.Replace("#", "%23");

            var facebookShare = new FacebookShareFileInfo
            {
                FullPath = fullPath,
                Name = name,
                Title = title,
                Description = desc
            };

            var vmFacebookSharing = ViewModelLocator.FacebookShareIndicatorItemVM;
            vmFacebookSharing.ShareFileInfo = facebookShare;
            vmFacebookSharing.ShareCommandType = type;
            // These handlers forward the indicator's events to this class's subscribers. They are
            // removed again on completion or cancellation.
            vmFacebookSharing.OnShareProcessChaged += shareIndicatorItemVM_OnShareProcessChaged;
            vmFacebookSharing.OnShareProcessComplete += shareIndicatorItemVM_OnShareProcessComplete;

            // Only the screenshot command uploads a picture; every other command type uploads the
            // file as a video.
            if (type == ShareCommandType.ShareScreenshotToFacebook)
            {
                vmFacebookSharing.SharePictureToFacebook();
            }
            else
            {
                vmFacebookSharing.ShareVideoToFacebook();
            }

            // HandleHide runs right after the upload starts, so the method returns while the
            // upload is still in progress.
            vmFacebookSharing.HandleHide();
            return true;
        }

        /// <summary>
        /// Does nothing unless a share with this path and type is listed in the indicator group.
        /// </summary>
        public void CancelShareMediaToFaceBook(string fullPath, ShareCommandType type)
        {
            this.CancelSharing(type, fullPath);
        }

        public bool ShareMediaToYouTube(string name, string fullPath, string title, string description, ShareCommandType type = ShareCommandType.ShareVideoToYouTube)
        {
            var item = this.GetSharingCurrentFile(type, fullPath);
            if (item != null)
            {
                return false;
            }

            if (!this.CheckNetworkConnected()) return false;

            if (!File.Exists(fullPath)) return false;

            string desc = description.Replace("#", "%23");

            // YouTube uploads are always tagged with the Games category.
            var youtubeShare = new YouTubeShareFileInfo
            {
                FullPath = fullPath,
                Name = name,
                Title = title,
                Description = desc,
                YouTubeShareCategory = YouTubeShareCategory.Games
            };

            var vmYouTubeSharing = ViewModelLocator.YouTubeShareIndicatorItemVM;
            vmYouTubeSharing.ShareFileInfo = youtubeShare;
            vmYouTubeSharing.ShareCommandType = type;
            vmYouTubeSharing.OnShareProcessChaged += shareIndicatorItemVM_OnShareProcessChaged;
            vmYouTubeSharing.OnShareProcessComplete += shareIndicatorItemVM_OnShareProcessComplete;

            vmYouTubeSharing.ShareVideoToYouTube();

            vmYouTubeSharing.HandleHide();
            return true;
        }

        public void CancelShareMediaToYouTube(string fullPath, ShareCommandType type = ShareCommandType.ShareVideoToYouTube)
        {

            this.CancelSharing(type, fullPath);
        }

        public bool SharePictureToTwitter(string fullPath, string description, ShareCommandType type = ShareCommandType.SharePictureToTwitter)
        {
            var item = this.GetSharingCurrentFile(type, fullPath);
            if (item != null)
            {
                return false;
            }

            if (!this.CheckNetworkConnected()) return false;

            if (!File.Exists(fullPath)) return false;

            string desc = description.Replace("#", "%23");

            // The encoded description fills the name, title and description fields alike.
            var twitterShare = new TwitterShareFileInfo
            {
                FullPath = fullPath,
                Description = desc,
                Name = desc,
                Title = desc
            };

            var vmTwitterSharing = ViewModelLocator.TwitterIndicatorItemVM;
            vmTwitterSharing.ShareFileInfo = twitterShare;
            vmTwitterSharing.ShareCommandType = type;
            vmTwitterSharing.OnShareProcessChaged += shareIndicatorItemVM_OnShareProcessChaged;
            vmTwitterSharing.OnShareProcessComplete += shareIndicatorItemVM_OnShareProcessComplete;

            vmTwitterSharing.SharePictureToTwitter();

            vmTwitterSharing.HandleHide();
            return true;
        }

        public void CancelSharePictureToTwitter(string fullPath, ShareCommandType type = ShareCommandType.SharePictureToTwitter)
        {
            this.CancelSharing(type, fullPath);
        }

        /// <summary>
        /// Builds a new Facebook client for this call instead of using the one created in the
        /// constructor. Returns false when manual offline mode is on or when IsTokenTimeout reports
        /// false. Otherwise it returns true if the post succeeds and null if it fails.
        /// </summary>
        public async Task<bool?> ShareTextToFaceBox(string content)
        {
            if (!this.CheckNetworkConnected()) return false;

            FacebookClient client = new Ixtelin.SNS.FacebookClient(ConstantResource.CurrentUserAccount,
                ConstantResource.FacebookApplicationKey,
                ConstantResource.FacebookApplicationSecret,
                ConstantResource.FacebookCallback);

            // The text is posted only when IsTokenTimeout returns true.
            if (await client.IsTokenTimeout())
            {
                bool result = await client.PostTextAsync(content);
                if (result)
                {
                    return true;
                }
                return null;
            }

            return false;
        }

        public void ShowUpgradToPro()
        {
            ShowModalWindow(ViewModelLocator.GameCastUpgradeToProBuyVM);
        }


        public void ShowReactiveInfo()
        {
            ShowModalWindow(ViewModelLocator.GameCastProSuspendedVM);
        }

        public void ShowGameSwitchingWin()
        {
            try
            {
                // Invoke runs the block on the UI thread and blocks the caller until it finishes,
                // so the window calls below happen on the thread that owns the main window.
                Application.Current.Dispatcher.Invoke(new Action(
                                                  () =>
                                                  {
                                                      // The main window is shown through AppCommands.Show
                                                      // first; then the tip is opened and the window is
                                                      // activated.
                                                      AppCommands.Show
                                                      .Execute(null,
                                                          Application.Current.MainWindow);
                                                      ShowModalWindow(ViewModelLocator.GameCastSwitchTipVM);
                                                      Application.Current.MainWindow.Activate();
                                                  }));
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog("[VMGamecastMedias]show switching window error" + ex.Message + ex.StackTrace);
            }
        }

        public void SetStreamAndRecordInfoTipStatus(bool isShow)
        {
            UtilityHelper.PrintLog($"[VMGamecastMedias]SetStreamAndRecordInfoTipStatus:{isShow}", isDebug: true);
            StreamingStatusShower.Instance.SendShowTipMsg(isShow);
        }

        public bool GetIfFirstTimeStream()
        {
            // A missing or empty registry value marks the first use. Writing "1" means later reads
            // find a value and return false.
            if (string.IsNullOrEmpty(VMInGame.GetRegistryValue("FirstTimeUseStream")))
            {
                VMInGame.WriteRegistryValue("FirstTimeUseStream", "1");
                return true;
            }
            return false;
        }

        #region Private methods

        /// <summary>
        /// Returns the indicator item for this exact path and command type, or null if the group
        /// view model is not registered or has no match. The path comparison uses string ==, which
        /// is ordinal and case-sensitive.
        /// </summary>
        private VMShareIndicatorItemBase GetSharingCurrentFile(ShareCommandType shareType, string path)
        {
            var shareContainerVM = DataRepository.Default["ShareIndicatorGroupVM"] as VMShareIndicatorGroup;

            if (shareContainerVM != null)
            {
                var shareItem =
                    (shareContainerVM.SharingndicatorItems).FirstOrDefault(
                        item => item.ShareFileInfo.FullPath == path && item.ShareCommandType == shareType);

                if (shareItem != null)
                {
                    return shareItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Only reads the manual offline flag from UserConfig; it does not probe actual
        /// connectivity.
        /// </summary>
        private bool CheckNetworkConnected()
        {
            if ((DataRepository.Default["UserConfig"] as UserConfig).ManualOfflineMode)
            {
                return false;
            }

            return true;
        }

        private void RaiseProcessChangedEvent(ShareFileInfoBase data)
        {
            // The null check skips raising the event when nothing is subscribed.
            if (this.OnShareProcessChaged != null)
            {
                this.OnShareProcessChaged(this, data);
            }
        }

        private void RaiseProcessCompletedEvent(ShareFileInfoBase data)
        {
            if (this.OnShareProcessComplete != null)
            {
                OnShareProcessComplete(this, data);
            }
        }

        /// <summary>
        /// The handlers are detached before the cancel command runs, so any event the item raises
        /// while cancelling is not forwarded to this class's subscribers.
        /// </summary>
        private void CancelSharing(ShareCommandType type, string fullpath)
        {
            var shareIndicatorGroupVM = DataRepository.Default["ShareIndicatorGroupVM"] as VMShareIndicatorGroup;
            if (shareIndicatorGroupVM != null)
            {
                var item = GetSharingCurrentFile(type, fullpath);
                if (item != null)
                {
                    item.OnShareProcessChaged -= this.shareIndicatorItemVM_OnShareProcessChaged;
                    item.OnShareProcessComplete -= this.shareIndicatorItemVM_OnShareProcessComplete;
                    item.CancelShareCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Shows the model as a modal window unless a window with the same full type name is
        /// already open, so repeated calls open it only once.
        /// </summary>
        private void ShowModalWindow(IBaseViewModel model)
        {
            string name = model.GetType().FullName;
            if (!ViewModelLocator.MainWindowVM.ContainsModalWindow(name))
            {
                ViewModelLocator.MainWindowVM.ShowModalWindow(model);
            }
        }

        #endregion

        #region PrivateEventHandler
        private void shareIndicatorItemVM_OnShareProcessComplete(object sender, ShareFileInfoBase e)
        {
            // Subscribers are told about completion first. Then this object detaches from the
            // item, so the item's later events are not forwarded for the finished share.
            this.RaiseProcessCompletedEvent(e);
            var item = sender as VMShareIndicatorItemBase;
            if (item != null)
            {
                item.OnShareProcessChaged -= this.shareIndicatorItemVM_OnShareProcessChaged;
                item.OnShareProcessComplete -= this.shareIndicatorItemVM_OnShareProcessComplete;
            }
        }

        private void shareIndicatorItemVM_OnShareProcessChaged(object sender, ShareFileInfoBase e)
        {
            RaiseProcessChangedEvent(e);
        }

        #endregion
    }


}
