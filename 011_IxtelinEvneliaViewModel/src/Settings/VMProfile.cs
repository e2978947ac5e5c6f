/*
 * Backs a profile editor for the signed-in user: it edits a clone of the shared profile and the
 * avatar image, and holds the changes locally until Cleanup pushes them to the account service.
 * The constructor fills the year and country lists, copies the profile from DataRepository, sets
 * the birthday indices and then subscribes to the clone's PropertyChanged. From then on each
 * edited property is recorded by name as a string in _changedUserInfo. Avatar edits write or
 * delete the PNG at the user avatar path, set _avatarChanged and broadcast a message.
 * InitResources registers the message handlers and computes CanEditProfile. While uploads run, the
 * instance keeps itself in DataRepository under "ProfileVM" and removes itself once both pending
 * flags are clear.
 */
#region Using directives

using System;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.Helper;
using Ixtelin.WPF.Library.MVVM.Threading;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.Settings;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.Services.System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.BigData;
using System.Windows;

#endregion // Using directives

namespace Ixtelin.Evnelia.ViewModel.Settings
{
    public class VMProfile : BaseViewModel
    {
        #region Construtors

        /// <summary>
        /// Ixtelin.Kel.ViewModel.Settings.VMProfile class' constructor.
        /// </summary>
        public VMProfile(IAccountService accountManager, IGameStoreClientEx gameStoreClient)
        {
            _accountManager     = accountManager;
            _gameStoreClient    = gameStoreClient;
            Countries           = new ObservableCollection<Country>();
            Days                = new ObservableCollection<int>();
            Years               = new ObservableCollection<int>();

            // The order matters. InitCountry must run before InitUserProfile, because an empty
            // Country falls back to Countries[0]. InitYears must run before it too, because
            // InitBirthday looks the birth year up in Years.
            RegisterLanguageChangedMessage();
            InitYears();
            InitCountry();
            InitUserProfile();
            UpdateUserAvatar();
        }

        #endregion // Construtors

        #region Properties

        public UserProfile UserProfile
        {
            get { return _userProfile; }
            set
            {
                if (_userProfile != value)
                {
                    _userProfile = value;
                    RaisePropertyChanged(UserProfilePropertyName);
                }
            }
        }

        public BitmapSource Avatar
        {
            get { return _avatar; }
            set
            {
                if (_avatar != value)
                {
                    _avatar = value;
                    RaisePropertyChanged(AvatarPropertyName);
                }
            }
        }

        public bool ShowPopupMenu
        {
            get { return _showPopupMenu; }
            set
            {
                if (_showPopupMenu != value)
                {
                    _showPopupMenu = value;
                    RaisePropertyChanged(ShowPopupMenuPropertyName);
                }
            }
        }

        /// <summary>
        /// A negative value is clamped to 0, so a failed Days.IndexOf (-1) selects day 1. Writing
        /// BirthDay back to the profile fires UserProfile_PropertyChanged, which records the change
        /// and recomputes Age.
        /// </summary>
        public int BirthDayIndex
        {
            get { return _birthDayindex; }
            set
            {
                if (_birthDayindex != value)
                {
                    _birthDayindex = value;
                    _birthDayindex = _birthDayindex < 0 ? 0 : _birthDayindex;
                    this.UserProfile.BirthDay = this.Days[_birthDayindex];
                    RaisePropertyChanged(BirthDayIndexPropertyName);
                }
            }
        }

        /// <summary>
        /// The index is zero-based, so index 0 stores month 1 and index 11 stores month 12. The
        /// profile's PropertyChanged then resizes Days for the new month.
        /// </summary>
        public int BirthMonthIndex
        {
            get { return _birthMonthIndex; }
            set
            {
                if(_birthMonthIndex != value)
                {
                    _birthMonthIndex = value;
                    this.UserProfile.BirthMonth = _birthMonthIndex + 1;
                    RaisePropertyChanged(BirthMonthIndexPropertyName);
                }
            }
        }

        /// <summary>
        /// Years is ordered newest first, so index 0 is the current year and index 5 is five years
        /// earlier.
        /// </summary>
        public int BirthYearIndex
        {
            get { return _birthYearIndex; }
            set
            {
                if(_birthYearIndex != value)
                {
                    _birthYearIndex = value;
                    this.UserProfile.BirthYear = this.Years[_birthYearIndex];
                    RaisePropertyChanged(BirthYearIndexPropertyName);
                }
            }
        }

        public bool CanEditProfile
        {
            get { return _canEditProfile; }
            set
            {
                if(_canEditProfile != value)
                {
                    _canEditProfile = value;
                    RaisePropertyChanged(CanEditProfilePropertyName);
                }
            }
        }

        public ObservableCollection<int> Days { get; set; }

        public ObservableCollection<int> Years { get; set; }

        public ObservableCollection<Country> Countries { get; set; }

        /// <summary>
        /// Computed on each read: the tip is visible when the app bar view model is missing from
        /// the repository or reports Offline. The binding only refreshes when
        /// ReceviedNetworkChangedNotifyMessage raises this property name.
        /// </summary>
        public Visibility NoNetworkTipVisibility
        {
            get
            {
                VMApplicationBar appBarVM = DataRepository.Default["AppBarVM"] as VMApplicationBar;
                if (appBarVM == null || appBarVM.NetworkStatus == NetworkStatus.Offline)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        #endregion // Properties

        #region Commands

        public ICommand RemoveAvatarCommand
        {
            get { return _removeAvatarCommand ?? (_removeAvatarCommand = new RelayCommand(() =>
            {
                 RemoveAvatar();
            })); }
        }
        /// <summary>
        /// Resets the avatar to the application's "avatar" resource and deletes the user's file,
        /// ignoring IO failures. With the file gone, the later upload sends the default avatar path
        /// instead.
        /// </summary>
        void RemoveAvatar()
        {
            ShowPopupMenu = false;
            Avatar = Application.Current.Resources["avatar"] as BitmapImage;
            try
            {
                if (File.Exists(ConstantResource.UserAvatarPath))
                {
                    File.Delete(ConstantResource.UserAvatarPath);
                }
            }
            catch { }

            _avatarChanged = true;
            // The message carries this instance as Sender. Handlers of the same type ignore it,
            // because ReceivedAvatarChangedNotifyMessage compares sender types.
            MessengerInstance.Send(new NotificationMessage<UserAvatarChangedNotifyMessage>(
                new UserAvatarChangedNotifyMessage { Avatar = this.Avatar, Sender = this }));
        }

        public ICommand UploadAvatarCommand
        {
            get { return _uploadAvatarCommand ?? (_uploadAvatarCommand = new RelayCommand(UploadAvatar)); }
        }
        /// <summary>
        /// Flow: pick a file, load it into the shared crop view model with a 300x300 minimum, and
        /// show it modally. The CropImage handler saves the cropped PNG, closes the window, shrinks
        /// the file to a 120x120 thumbnail and overwrites it.
        /// </summary>
        void UploadAvatar()
        {
            //About the parament filter, see http://msdn.microsoft.com/en-us/library/microsoft.win32.filedialog.filter(v=vs.110).aspx
            string filter = string.Format("{0} (*.png,*.bmp,*.jpg,*jpeg)|*png;*.bmp;*.jpg;*jpeg;", 
                UtilityHelper.GetStringResources("FileBrowserFilterImageTitle"));
            FileDialogResult result = FileDialogService.ShowOpenFileDialog(filter, "*.png", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            if (!result.IsValid)
            {
                return;
            }

            VMCropImage editAvatarVM = ViewModelLocator.CropPictureVM;
            editAvatarVM.ResizeMinWidth = 300;
            editAvatarVM.ResizeMinHeight = 300;
            editAvatarVM.CropTitle = UtilityHelper.GetStringResources("Profile_EditAvatarTip");
            editAvatarVM.CropImage += (s, e) =>
            {
                if (e.IsCanceled)
                {
                    return;
                }

                SystemFileHelper.SavePngImage(ConstantResource.UserAvatarPath, e.CropedImageSource);
                ViewModelLocator.MainWindowVM.CloseModalWindow(editAvatarVM);

                if (File.Exists(ConstantResource.UserAvatarPath))
                {
                    Avatar = ImageHelper.CreateThumbnail(ConstantResource.UserAvatarPath, 120, 120, BitmapCacheOption.OnLoad, BitmapCreateOptions.IgnoreImageCache);

                    SystemFileHelper.SavePngImage(ConstantResource.UserAvatarPath, Avatar);

                    // Marking the avatar changed defers the server upload to Cleanup; the message
                    // updates other listeners now.
                    _avatarChanged = true;
                    MessengerInstance.Send(new NotificationMessage<UserAvatarChangedNotifyMessage>(
                        new UserAvatarChangedNotifyMessage { Avatar = this.Avatar, Sender = this }));
                }
            };
            // An unreadable or unsupported image throws here; the failure is swallowed and the
            // crop window is simply not shown.
            try
            {
                editAvatarVM.CropImageSource = ImageHelper.CreateBitmapSource(result.FileName, BitmapCacheOption.OnLoad, BitmapCreateOptions.None);
                ViewModelLocator.MainWindowVM.ShowModalWindow(editAvatarVM, true, null);
            }
            catch { }
        }

        public ICommand ShowEditMenuCommand
        {
            get { return _showEditMenuCommand ?? (_showEditMenuCommand = new RelayCommand(() => { ShowPopupMenu = true; })); }
        }

        public ICommand ChangePasswordCommand
        {
            get { return _changePasswordCommand ?? (_changePasswordCommand = new RelayCommand(() =>
            {
                ViewModelLocator.MainWindowVM.ShowModalWindow(ViewModelLocator.ChangePasswordVM, true, null);
            })); }
        }
        #endregion // Commands

        #region Methods
        /// <summary>
        /// Must be called after construction for the avatar, edit-permission and network messages
        /// to reach this instance. Editing is allowed only when the app bar has downloaded the
        /// profile info and is not offline.
        /// </summary>
        public void InitResources()
        {
            MessengerInstance.Register<NotificationMessage<UserAvatarChangedNotifyMessage>>(this, ReceivedAvatarChangedNotifyMessage);
            MessengerInstance.Register<NotificationMessage<CanEditProfileNotifyMessage>>(this, ReceviedCanEditProfileMessage);
            MessengerInstance.Register<NotificationMessage<NetworkChangedNotifyMessage>>(this, ReceviedNetworkChangedNotifyMessage);

            VMApplicationBar appbarVM = DataRepository.Default["AppBarVM"] as VMApplicationBar;
            CanEditProfile = appbarVM.HasDownloadUserProfileInfo && appbarVM.NetworkStatus != NetworkStatus.Offline;
        }

        /// <summary>
        /// The uploads started here are async void, so Cleanup returns before they finish.
        /// SaveProfileVM keeps the instance referenced from DataRepository meanwhile.
        /// </summary>
        public override void Cleanup()
        {
            MessengerInstance.Unregister<NotificationMessage<UserAvatarChangedNotifyMessage>>(this);
            MessengerInstance.Unregister<NotificationMessage<NetworkChangedNotifyMessage>>(this);
            UploadAllUserInfomation();
        }

        /// <summary>
        /// The avatar and info uploads are independent and may both be in flight at once. Each one
        /// removes "ProfileVM" only when the other has no pending work.
        /// </summary>
        private void UploadAllUserInfomation()
        {
            if (_avatarChanged)
            {
                UploadUserAvatarAsync();
            }
            if (_changedUserInfo.Count > 0)
            {
                UploadUserInfoAsync();
            }
        }

        /// <summary>
        /// Uploads the user's file if it exists, otherwise the default avatar (the state after
        /// RemoveAvatar). A successful default upload copies the default into the user path so
        /// later loads find it; a copy failure is ignored.
        /// </summary>
        private async void UploadUserAvatarAsync()
        {
            SaveProfileVM();

            bool result = false;
            if (File.Exists(ConstantResource.UserAvatarPath))
            {
                result = await _accountManager.UploadAvatarAsync(ConstantResource.UserAvatarPath);
            }
            else
            {
                result = await _accountManager.UploadAvatarAsync(ConstantResource.DefaultAvatarPath);
                //Only copy the default avatar to the user avatar when the upload succeeded
                if (result)
                {
                    try
                    {
                        File.Copy(ConstantResource.DefaultAvatarPath, ConstantResource.UserAvatarPath);
                    }
                    catch { }
                }
            }

            // The flag is cleared before the failure tip. The tip only appears when nothing else
            // is pending, so an avatar failure stays silent while an info upload is still running.
            _avatarChanged = false;
            if (!result)
            {
                ShowUploadUserProfileFailedTip();
            }
            RemoveProfileVM();
        }

        /// <summary>
        /// Builds a &lt;User&gt; element with one child per changed property, holding the last
        /// recorded string value. For example, edits to Nickname and BirthMonth give
        /// &lt;User&gt;&lt;Nickname&gt;…&lt;/Nickname&gt;&lt;BirthMonth&gt;3&lt;/BirthMonth&gt;&lt;/User&gt;.
        /// Language values are converted with ToLanguageName before being added.
        /// </summary>
        public async void UploadUserInfoAsync()
        {
            SaveProfileVM();

            XElement newXElement = new XElement("User");

            foreach (var pair in _changedUserInfo)
            {
                //Convert LanguageType to LanguageType Name when uploading the UserProfile Language and caching the new user profile.
                if (pair.Key == "Language")
                {
                    newXElement.Add(new XElement(pair.Key, pair.Value.ToLanguageName()));
                    continue;
                }
                newXElement.Add(new XElement(pair.Key, pair.Value));
            }

            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            doc.Add(newXElement);

            //Check the new user's name before saving user profile.
            VMApplicationBar appbarVM = DataRepository.Default["AppBarVM"] as VMApplicationBar;
            if (appbarVM != null)
            {
                // The app bar name is updated before the server call and is not reverted on
                // failure. An empty nickname falls back to the login ID.
                appbarVM.Nickname = string.IsNullOrEmpty(this.UserProfile.Nickname) ? this.UserProfile.LoginID : this.UserProfile.Nickname;
            }

            bool result = await _accountManager.EditUserInfoAsync(doc);
            // Recorded changes are dropped whether or not the edit succeeded, so failed edits are
            // not retried by a later Cleanup.
            _changedUserInfo.Clear();

            if (result)
            {
                // On success, the change is reported to the detect module and the shared profile
                // is replaced by a clone, so further edits here do not alter it. The profile is
                // then saved to config and the nickname pushed to the game store. A game store
                // failure is only logged.
                CollectProfileChanged(this.UserProfile);
                DataRepository.Default["UserProfile"] = this.UserProfile.Clone();
                await ConfigService.SaveUserProfileAsync(this.UserProfile);

                //Cache UserProfile.Nickname to GameStore server
                User user = new User()
                {
                    NickName = this.UserProfile.Nickname,
                };
                try
                {
                    await _gameStoreClient.UpdateUserProfileAsync(user);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMProfile] UpdateUserProfileAsync failed.\r\n{0}", ex));
                }
            }
            else
            {
                ShowUploadUserProfileFailedTip();
            }

            RemoveProfileVM();
        }

        /// <summary>
        /// Async void with its own catch, so failures are only logged and never reach the caller. A
        /// missing module is skipped.
        /// </summary>
        private async void CollectProfileChanged(UserProfile profile)
        {
            try
            {
                IProfileDetectModule module = DCSService.GetDetectModule<IProfileDetectModule>();
                if (module != null)
                {
                    module.Change(profile);
                    await module.TrySerializeAvroDataToFileAync();
                }
            }
            catch (Exception exception)
            {
                UtilityHelper.PrintLog(string.Format("[VMProfile] CollectProfileChanged failed.\r\n{0}", exception));
            }
        }

        /// <summary>
        /// Shown only once no avatar or info upload is still pending; otherwise the failure
        /// produces no tip.
        /// </summary>
        private void ShowUploadUserProfileFailedTip()
        {
            if (!_avatarChanged && _changedUserInfo.Count == 0)
            {
                string updateProfileFailedMessage = UtilityHelper.GetStringResources("Profile_UpdateProfileFailed");
                ShowUpdateProfileTip(updateProfileFailedMessage);
            }
        }

        private void ShowUpdateProfileTip(string content)
        {
            VMDialogWindow dialog = ViewModelLocator.DialogWindowVM;
            dialog.Caption = UtilityHelper.GetStringResources("InformationTitle");
            dialog.Content = content;
            dialog.Show();
        }

        /// <summary>
        /// Keeps Days equal to 1..N for the month's length by growing or trimming the tail instead
        /// of rebuilding the list. Example: 31 entries and a switch to a 28-day February resets the
        /// selection to day 1, then removes 31, 30 and 29. A switch from 28 days to March appends
        /// 29, 30 and 31 and keeps the selection.
        /// </summary>
        private void InitDays(int year, int month)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    int maxDays = DateTime.DaysInMonth(year, month);
                    if (maxDays > Days.Count)
                    {
                        for (int dayIndex = Days.Count + 1; dayIndex <= maxDays; dayIndex++)
                        {
                            Days.Add(dayIndex);
                        }
                    }
                    else if (maxDays < Days.Count)
                    {
                        // The reset happens before the removal so the selected index never points
                        // past the shortened list. It also writes BirthDay = 1 into the profile.
                        BirthDayIndex = 0;
                        for (int dayIndex = Days.Count; dayIndex > maxDays; dayIndex--)
                        {
                            Days.Remove(dayIndex);
                        }
                    }
                });
        }

        /// <summary>
        /// Produces 111 entries, from the current year down to the current year minus 110, newest
        /// first.
        /// </summary>
        private void InitYears()
        {
            //Reserve for 111 years.
            int thresholdYear = DateTime.Now.Year - 110;
            for (int year = DateTime.Now.Year; year >= thresholdYear; year--)
            {
                Years.Add(year);
            }
        }

        /// <summary>
        /// If the birth year is outside the list, for example more than 110 years back, the year
        /// index keeps its old value. A day missing from Days gives -1, which BirthDayIndex clamps
        /// to day 1.
        /// </summary>
        private void InitBirthday()
        {
            int index = Years.IndexOf(this.UserProfile.BirthYear);
            if(index >= 0)
                BirthYearIndex = index;
            BirthMonthIndex = this.UserProfile.BirthMonth - 1;

            InitDays(this.UserProfile.BirthYear, this.UserProfile.BirthMonth);
            BirthDayIndex = Days.IndexOf(this.UserProfile.BirthDay);
        }

        private void InitCountry()
        {
            UserConfig userConfig  = DataRepository.Default["UserConfig"] as UserConfig;
            CountryList countryList = new CountryList(userConfig.Language);
            foreach (var item in countryList.Countries)
            {
                Countries.Add(item);
            }
        }

        private void InitUserProfile()
        {
            // Edits work on a clone, so the shared profile only changes after a successful upload.
            // The Country and BirthYear defaults below are applied before PropertyChanged is
            // subscribed, so they are not recorded as user changes.
            this.UserProfile = (DataRepository.Default["UserProfile"] as UserProfile).Clone();
            this.UserProfile.Country = string.IsNullOrEmpty(this.UserProfile.Country)
                ? Countries[0].ShortName : this.UserProfile.Country;
            this.UserProfile.BirthYear = this.UserProfile.BirthYear == 0 ? DateTime.Now.Year : this.UserProfile.BirthYear;

            InitBirthday();
            // Subscribing last keeps the index setters in InitBirthday, which write back into the
            // profile, out of _changedUserInfo.
            this.UserProfile.PropertyChanged += UserProfile_PropertyChanged;
        }

        /// <summary>
        /// Age is derived from the three birthday parts; setting Age raises PropertyChanged, which
        /// the handler ignores.
        /// </summary>
        private void CaculateAge()
        {
            DateTime brithDay = new DateTime(this.UserProfile.BirthYear, this.UserProfile.BirthMonth, this.UserProfile.BirthDay);
            UserProfile.Age = UtilityHelper.CaculateAge(brithDay);
        }

        /// <summary>
        /// Age and AvatarPath are excluded because they are derived, not user input. Other values
        /// are read by reflection and stored as strings keyed by property name. A second edit to
        /// the same property overwrites the first, so only the last value is uploaded.
        /// </summary>
        private void UserProfile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Age" || e.PropertyName == "AvatarPath")
            {
                return;
            }
            string propertyValue = sender.GetType().GetProperty(e.PropertyName).GetValue(sender, null).ToString();
            //Caculate the age
            switch (e.PropertyName)
            {
                case "BirthYear":
                case "BirthMonth":
                    // A year or month change can alter the month's length (for example February in
                    // a leap year), so Days is resized before the age is recomputed.
                    InitDays(this.UserProfile.BirthYear, this.UserProfile.BirthMonth);
                    CaculateAge();
                    break;
                case "BirthDay":
                    CaculateAge();
                    break;
            }

            //Record
            if(_changedUserInfo.ContainsKey(e.PropertyName))
            {
                _changedUserInfo[e.PropertyName] = propertyValue;
            }
            else
            {
                _changedUserInfo.Add(e.PropertyName, propertyValue);
            }
        }

        private void UpdateUserAvatar()
        {
            if (File.Exists(ConstantResource.UserAvatarPath))
            {
                // OnLoad with IgnoreImageCache reads the current file contents fully, even if an
                // earlier version of the same path was decoded before.
                Avatar = ImageHelper.CreateBitmapSource(ConstantResource.UserAvatarPath, BitmapCacheOption.OnLoad, BitmapCreateOptions.IgnoreImageCache);
            }
            else
            {
                Avatar = Application.Current.Resources["avatar"] as BitmapImage;
            }
        }

        /// <summary>
        /// Compares types, not instances, so a change made by any VMProfile is ignored. Changes
        /// from other senders reload the profile from the repository and take the avatar from the
        /// message.
        /// </summary>
        private void ReceivedAvatarChangedNotifyMessage(NotificationMessage<UserAvatarChangedNotifyMessage> msg)
        {
            //If the in-Launcher user changed the avatar, don't reload the UserProfile and Avatar again.
            if(this.GetType() != msg.Content.Sender.GetType() )
            {
                InitUserProfile();
                this.Avatar = msg.Content.Avatar;
            }
        }
        private void ReceviedCanEditProfileMessage(NotificationMessage<CanEditProfileNotifyMessage> msg) 
        {
            CanEditProfile = msg.Content.CanEdit;
        }

        private void ReceviedNetworkChangedNotifyMessage(NotificationMessage<NetworkChangedNotifyMessage> msg)
        {
            VMApplicationBar appbarVM = DataRepository.Default["AppBarVM"] as VMApplicationBar;
            CanEditProfile = appbarVM.HasDownloadUserProfileInfo && appbarVM.NetworkStatus != NetworkStatus.Offline;
            // NoNetworkTipVisibility has no backing field, so its binding is refreshed explicitly
            // here.
            RaisePropertyChanged(NoNetworkTipVisibilityPropertyName);
        }

        /// <summary>
        /// Adds the entry only if absent; the lock keeps the check-then-add atomic against
        /// RemoveProfileVM on this instance.
        /// </summary>
        private void SaveProfileVM()
        {
            
            lock(_syncRoot)
            {
                if(!DataRepository.Default.ContainsKey("ProfileVM"))
                {
                    DataRepository.Default["ProfileVM"] = this;
                }
            }
        }

        private void RemoveProfileVM()
        {
            lock (_syncRoot)
            {
                // Only the last upload to finish clears both conditions, so that one removes the
                // repository entry.
                if (!_avatarChanged && _changedUserInfo.Count == 0 && DataRepository.Default.ContainsKey("ProfileVM"))
                {
                    DataRepository.Default.Remove("ProfileVM");
                }
            }

            // The language handler is dropped after every upload attempt, even if the other upload
            // is still pending.
            MessengerInstance.Unregister<NotificationMessage<LanguageType>>(this);
        }

        public void RegisterLanguageChangedMessage()
        {
            // Country long names are updated in place by position, so the entries the view binds
            // to stay the same objects. This relies on CountryList returning the countries in the
            // same order as when Countries was filled.
            MessengerInstance.Register<NotificationMessage<LanguageType>>(this, msg =>
            {
                UserConfig userConfig = DataRepository.Default["UserConfig"] as UserConfig;
                CountryList countryList = new CountryList(userConfig.Language);
                for (int i = 0; i < countryList.Countries.Length; i++)
                {
                    this.Countries[i].LongName = countryList.Countries[i].LongName;
                }
            });
        }
        #endregion // Methods

        #region Fields ////////////////////////////////////////////////////////////////////////////

        private IAccountService _accountManager;

        private readonly object _syncRoot = new object();
        /// <summary>
        /// Maps property name to the last edited value as a string. It is filled by
        /// UserProfile_PropertyChanged and cleared after each info upload attempt.
        /// </summary>
        private Dictionary<string, string> _changedUserInfo = new Dictionary<string, string>();
        /// <summary>
        /// Set by avatar removal or upload and cleared after the avatar upload attempt; it also
        /// gates the failure tip and the "ProfileVM" removal.
        /// </summary>
        private bool _avatarChanged = false;

        IGameStoreClientEx _gameStoreClient;

        public const string UserProfilePropertyName = "UserProfile";
        private UserProfile _userProfile = null;

        public const string AvatarPropertyName = "Avatar";
        private BitmapSource _avatar = null;

        public const string ShowPopupMenuPropertyName = "ShowPopupMenu";
        private bool _showPopupMenu = false;

        public const string BirthDayIndexPropertyName = "BirthDayIndex";
        private int _birthDayindex;

        public const string BirthMonthIndexPropertyName = "BirthMonthIndex";
        private int _birthMonthIndex;

        public const string BirthYearIndexPropertyName = "BirthYearIndex";
        private int _birthYearIndex;

        public const string CanEditProfilePropertyName = "CanEditProfile";
        private bool _canEditProfile = false;

        public const string NoNetworkTipVisibilityPropertyName = "NoNetworkTipVisibility";

      
        private RelayCommand _removeAvatarCommand;
        private RelayCommand _uploadAvatarCommand;
        private RelayCommand _showEditMenuCommand;
        private RelayCommand _changePasswordCommand;

        #endregion // Fields
    }
}
