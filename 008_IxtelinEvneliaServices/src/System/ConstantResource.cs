using System;
using System.IO;

namespace Ixtelin.Evnelia.Services.System
{
    public static class ConstantResource
    {
        private static string _systemDownloadsDirectory;

        /// <summary>
        ///     Gets the configuration directory.
        /// </summary>
        public static string ConfigDirectory
        {
            get { return string.Format("{0}\\Ixtelin\\IxtelinCortex", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)); }
        }

        /// <summary>
        ///     Puts the copy of a config file that the program ships (its Config folder, or the one given) in the
        ///     configuration directory, when that has none yet, or always when asked to replace it.
        /// </summary>
        public static void CopyShippedConfigFile(string fileName, string shippedFolder = "Config", bool replace = false)
        {
            string filePath = string.Format("{0}\\{1}", ConfigDirectory, fileName);
            string shippedPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, shippedFolder, fileName);
            if (replace || !File.Exists(filePath) && File.Exists(shippedPath))
            {
                Directory.CreateDirectory(ConfigDirectory);
                File.Copy(shippedPath, filePath, replace);
            }
        }

        /// <summary>
        /// Gets the VR downloads directory.
        /// </summary>
        public static string VRDownloadsDirectory
        {
            get { return Path.Combine(SystemDownloadsDirectory, "CortexVR"); }
        }

        /// <summary>
        /// Gets the VR directory.
        /// </summary>
        public static string VRDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VR"); }
        }

        /// <summary>
        /// Gets the vr configuration file path.
        /// </summary>
        public static string VRConfigFilePath
        {
            get { return string.Format("{0}\\VRConfig.xml", CurrentUserConfigDirectory); }
        }

        /// <summary>
        /// Gets the game cover status configuration file path.
        /// </summary>
        public static string GameCoverStatusConfigFilePath
        {
            get { return Path.Combine(ConfigDirectory, "GameCoverStatus.config"); }
        }

        /// <summary>
        /// Gets the client manager directory.
        /// </summary>
        public static string ClientManagerDirectory
        {
            get { return string.Format("{0}\\Ixtelin\\IxtelinCortexCM\\", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)); }
        }

        public static string SystemDownloadsDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(_systemDownloadsDirectory))
                {
                    try
                    {
                        _systemDownloadsDirectory = KnownFolders.GetDefaultPath(KnownFolder.Downloads);
                    }
                    catch (Exception)
                    {
                        _systemDownloadsDirectory = Path.GetTempPath();
                    }
                }

                return _systemDownloadsDirectory;
            }
        }

        /// <summary>
        ///     Gets the client manager configuration path.
        /// </summary>
        public static string ClientManagerConfigPath
        {
            get { return string.Format("{0}\\ClientManagerConfig.xml", ConfigDirectory); }
        }

        /// <summary>
        ///     Gets the client manager custom UI file path.
        /// </summary>
        public static string ClientManagerCustomUIPath
        {
            get { return string.Format("{0}\\CustomUI.ini", ConfigDirectory); }
        }

        /// <summary>
        ///     Gets the client manager password file path.
        /// </summary>
        public static string ClientManagerPasswordPath
        {
            get { return string.Format("{0}\\pwd", ClientManagerDirectory); }
        }

        /// <summary>
        ///     Gets the client manager platform icon directory.
        /// </summary>
        public static string ClientManagerClientIconDirecdtory
        {
            get { return string.Format("{0}\\Skins\\Icons\\Games\\Plantforms", AppDomain.CurrentDomain.BaseDirectory); }
        }

        public static string CurrentUserConfigDirectory
        {
            get { return string.Format("{0}\\{1}", ConfigDirectory, CurrentUserAccount); }
        }

        /// <summary>
        ///     Gets the application configuration file path.
        /// </summary>
        public static string AppConfigFilePath
        {
            get { return string.Format("{0}\\AppConfig.xml", ConfigDirectory); }
        }
        public static string DocumentAppsFilePath
        {
            get { return string.Format("{0}\\DocumentApps.xml", ConfigDirectory); }
        }

        /// <summary>
        ///     Gets the configuration file path.
        /// </summary>
        public static string UserConfigFilePath
        {
            get { return string.Format("{0}\\UserConfig.xml", CurrentUserConfigDirectory); }
        }

        public static string UserProfleFilePath
        {
            get { return string.Format("{0}\\UserProfle.xml", CurrentUserConfigDirectory); }
        }

        /// <summary>
        ///     Gets the avatar file path.
        /// </summary>
        public static string UserAvatarPath
        {
            get { return string.Format("{0}\\Avatar.png", CurrentUserConfigDirectory); }
        }

        public static string DefaultAvatarPath
        {
            get { return string.Format("{0}Skins\\Icons\\avatar.png", AppDomain.CurrentDomain.BaseDirectory); }
        }

        /// <summary>
        ///     Gets the default game cover directory.
        /// </summary>
        public static string DefaultGameCoverDirectory
        {
            get { return string.Format("{0}\\DefaultGameCover", ConfigDirectory); }
        }

        /// <summary>
        ///     Gets the game icon cache directory.
        /// </summary>
        public static string GameIconDirectory
        {
            get { return string.Format("{0}\\GameIcon", ConfigDirectory); }
        }

        /// <summary>
        ///     Gets the game extend information file path.
        /// </summary>
        public static string GameExtendInfoFilePath
        {
            get { return string.Format("{0}\\GameExtendInfo.xml", CurrentUserConfigDirectory); }
        }

        /// <summary>
        ///     Gets the tweaks database file path.
        /// </summary>
        public static string TweakDBFilePath
        {
            get { return string.Format("{0}\\Tweaks.xml", ConfigDirectory); }
        }

        /// <summary>
        ///     Gets the file path of the values saved before tweaking.
        /// </summary>
        public static string TweakBackupFilePath
        {
            get { return string.Format("{0}\\TweaksBackup.xml", ConfigDirectory); }
        }

        /// <summary>
        ///      Gets the DCS Image(Portrait + Landscape) cache directory .
        /// </summary>
        public static string DCSCacheDirectory
        {
            get { return string.Format("{0}\\DCSCache\\", ConfigDirectory); }
        }

        /// <summary>
        ///     Gets the dcs configuration file path.
        /// </summary>
        public static string DCSConfigFilePath
        {
            get { return string.Format("{0}\\DCSConfig.xml", CurrentUserConfigDirectory); }
        }

        /// <summary>
        ///     Gets the custom game cover directory.
        /// </summary>
        public static string CustomGameCoverDirectory
        {
            get { return string.Format("{0}\\CustomGameCover", CurrentUserConfigDirectory); }
        }

        /// <summary>
        ///     Gets the game cover background configuration path.
        /// </summary>
        public static string GameCoverBackgroundConfigPath
        {
            get { return string.Format("{0}\\GameCoverBackgroundConfig.xml", CurrentUserConfigDirectory); }
        }

        public static string LoggingFilePath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory + @"IxtelinCortex_Log.txt"; }
        }

        /// <summary>
        ///     Gets the FPS saved screenshot directory.
        /// </summary>
        public static string FpsScreanshotSavePath
        {
            get
            {
                var picPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return string.Format("{0}\\Ixtelin\\Screenshots\\", picPath);
            }
        }

        /// <summary>
        ///     Gets the FPS saved video directory.
        /// </summary>
        public static string FpsVideoSavePath
        {
            get
            {
                var vidPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return string.Format("{0}\\Ixtelin\\Videos\\", vidPath);
            }
        }

        /// <summary>
        ///     Get the GameSavesDatabase in the host
        /// </summary>
        public static string GameSavesDatabasePath
        {
            get { return string.Format("{0}\\GameSavesDatabase.xml", ConfigDirectory); }
        }

        /// <summary>
        ///     Get the GameSaveMappingDataBase in the host
        /// </summary>
        public static string GameSaveMappingDatabasePath
        {
            get { return string.Format("{0}\\GameSaveMappingDataBase.xml", ConfigDirectory); }
        }

        /// <summary>
        ///     Get the GameSavesFilterFiles in the host
        /// </summary>
        public static string GameSaveFilterFilePath
        {
            get { return string.Format("{0}\\GameSavesFilterFiles.xml", ConfigDirectory); }
        }

        public static string GameSaveSyncDirectory
        {
            get { return string.Format("{0}\\GameSaves\\", ConfigDirectory); }
        }

        public static string GameSaveXmlDirectory
        {
            get { return string.Format("{0}\\GameSaves\\xml\\", ConfigDirectory); }
        }

        public static string GameSaveMigrateDirectory
        {
            get { return string.Format("{0}\\GameSaves\\migrate\\", ConfigDirectory); }
        }

        public static string DropboxTokenDirectory
        {
            get { return string.Format("{0}\\Dropbox.xml", ConfigDirectory); }
        }

        public static string GameSaveTokenDirectory
        {
            get { return string.Format("{0}\\GameSaveCloudToken.xml", ConfigDirectory); }
        }

        /// <summary>
        /// subfolder of application folder "IxtelinCortex" Both Google Drive and Dropbox
        /// </summary>
        public static string GameSaveAppDirectory
        {
            get { return string.Format(@"\IxtelinCortex"); }
        }

        /// <summary>
        /// subfolder path of Clound
        /// </summary>
        public static string GameSaveCloudDirectory
        {
            get { return string.Format("\\Savegames\\"); }
        }

        /// <summary>
        /// Removed Defarg List file path
        /// </summary>
        public static string UserDefragRemoveListFilePath
        {
            get { return string.Format("{0}\\UserDefragRemove.xml", CurrentUserConfigDirectory); }
        }

        /// <summary>
        ///     Gets the verification file path.
        /// </summary>
        public static string VerificationFilePath
        {
            get { return string.Format("{0}\\CortexConfigInfo.bat", ConfigDirectory); }
        }
        public static string _VerificationFilePath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory + @"IxtelinCortexInfo.bat"; }
        }
        public static string CurrentUserAccount { get; set; }

        #region Custom API Server URL

        public static string FacebookApplicationKey
        {
            get { return "YOUR_FACEBOOK_APP_ID"; }
        }

        public static string FacebookApplicationSecret
        {
            get { return "YOUR_FACEBOOK_APP_SECRET"; }
        }

        public static string FacebookCallback
        {
            get { return "https://www.facebook.com/connect/login_success.html"; }
        }

        public static string YoutubeCustomKey
        {
            get { return "YOUR_GOOGLE_CLIENT_ID"; }
        }

        public static string YoutubeCustomSecret
        {
            get { return "YOUR_GOOGLE_CLIENT_SECRET"; }
        }

        public static string YoutubeDevelopKey
        {
            get { return "YOUR_YOUTUBE_DEVELOPER_KEY"; }
        }

        public static string YoutubeCallback
        {
            get { return "urn:ietf:wg:oauth:2.0:oob"; }
        }

        public static string TwitterCustomKey
        {
            get { return "YOUR_TWITTER_CONSUMER_KEY"; }
        }
        public static string TwitterCustomSecret
        {
            get { return "YOUR_TWITTER_CONSUMER_SECRET"; }
        }
        public static string GoogleDriveCustomKey
        {
            get { return "YOUR_GOOGLE_CLIENT_ID"; }
        }

        public static string GoogleDriveCustomSecret
        {
            get { return "YOUR_GOOGLE_CLIENT_SECRET"; }
        }

        public static string GoogleDriveRedirectURL
        {
            get { return "urn:ietf:wg:oauth:2.0:oob"; }
        }

        public static string DropboxCustomKey
        {
            get { return "YOUR_DROPBOX_APP_KEY"; }
        }

        public static string DropboxCustomSecret
        {
            get { return "YOUR_DROPBOX_APP_SECRET"; }
        }

        public static string DropboxRedirectURL
        {
            get { return "https://www.vendor.example"; }
        }

        public static string OneDriveCustomKey
        {
            get { return "YOUR_ONEDRIVE_CLIENT_ID"; }
        }

        public static string OneDriveCustomSecret
        {
            get { return "YOUR_ONEDRIVE_CLIENT_SECRET"; }
        }

        public static string OneDriveRedirectURL
        {
            get { return "https://login.live.com/oauth20_desktop.srf"; }
        }
        #endregion
    }
}
