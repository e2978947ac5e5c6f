/*
 * Gives the game-save sync code one object for working with Dropbox, Google Drive or OneDrive,
 * picked by the kind passed to the constructor. The provider's client is built once. A token saved
 * in an XML file at ConstantResource.GameSaveTokenDirectory is loaded into it when that file's
 * KelAccount equals the current user account. LoginAsync, SaveToken and the token-change handler
 * used by GetAccountInfoAsync keep that file up to date, while SetClient and ClearSession reset
 * it. The other methods forward to the client and return null or false when none was built.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.WPF.Library.Helper;
using Ixtelin.CloudDrive;
using Ixtelin.CloudDrive.Dropbox;
using Ixtelin.CloudDrive.GoogleDrive;
using Ixtelin.CloudDrive.InterfaceDefine;
using Ixtelin.CloudDrive.OneDrive;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services.System;
using System.IO;

namespace Ixtelin.Evnelia.Services.Utilities
{
    public class GameSaveThirdPartyCloudService
    {
        /// <summary>
        /// Stays null when the constructor's kind matches no case, and each public method checks
        /// for that.
        /// </summary>
        private BaseClient Client { get; set; }
        private GameSaveCloudKind _cloudKind;
        public GameSaveCloudKind CloudKind
        {
            get { return _cloudKind; }
        }

        public GameSaveThirdPartyCloudService(GameSaveCloudKind kind)
        {
            GameSaveToken gameSaveToken = null;
            try
            {
                // A missing or unreadable token file is ignored, which leaves gameSaveToken null
                // so the client starts without a token.
                gameSaveToken = XmlHelper.DeserializeFromFile<GameSaveToken>(ConstantResource.GameSaveTokenDirectory);
            }
            catch (Exception e) { }

            switch (kind)
            {
                case GameSaveCloudKind.Dropbox:
                    this.Client = new DropboxClient(ConstantResource.DropboxCustomKey, ConstantResource.DropboxCustomSecret, ConstantResource.DropboxRedirectURL);
                    _cloudKind = GameSaveCloudKind.Dropbox;
                    // The saved token is applied only when it belongs to the current account, so a
                    // different user signing in must log in again.
                    if (gameSaveToken != null && gameSaveToken.KelAccount == ConstantResource.CurrentUserAccount)
                    {
                        this.Client.SetToken(gameSaveToken.DropboxToken, gameSaveToken.DropboxRefreshToken);
                    }
                    break;
                case GameSaveCloudKind.GoogleDrive:
                    this.Client = new GoogleDriveClient(ConstantResource.GoogleDriveCustomKey, ConstantResource.GoogleDriveCustomSecret, ConstantResource.YoutubeDevelopKey, ConstantResource.GoogleDriveRedirectURL);
                    _cloudKind = GameSaveCloudKind.GoogleDrive;
                    if (gameSaveToken != null && gameSaveToken.KelAccount == ConstantResource.CurrentUserAccount)
                    {
                        this.Client.SetToken(gameSaveToken.GoogleDriveToken, gameSaveToken.GoogleDriveRefreshToken);
                    }
                    break;
                case GameSaveCloudKind.OneDrive:
                    this.Client = new OneDriveClient(ConstantResource.OneDriveCustomKey, ConstantResource.OneDriveCustomSecret, ConstantResource.OneDriveRedirectURL);
                    _cloudKind = GameSaveCloudKind.OneDrive;
                    if (gameSaveToken != null && gameSaveToken.KelAccount == ConstantResource.CurrentUserAccount)
                    {
                        this.Client.SetToken(gameSaveToken.OneDriveToken, gameSaveToken.OneDriveRefreshToken);
                    }
                    break;
            }
        }

        /// <summary>
        /// The token is written to the file before it is applied to the client. SaveToken is not
        /// awaited, so the write can still be running when this handler returns.
        /// </summary>
        private void Client_OnTokenChanged(object sender, LoginResult e)
        {
            SaveToken(e.Token, e.RefreshToken);
            this.Client.SetToken(e.Token, e.RefreshToken);
        }

        /// <summary>
        /// The token file is loaded and stamped with this kind and the current account, or created
        /// if it was unreadable. Clear is called with that kind before the record is written back.
        /// GameSaveIxtelinCloudService is told the kind even when both file steps failed, because
        /// their errors are swallowed.
        /// </summary>
        public async Task SetClient()
        {
            GameSaveToken gameSaveToken = null;
            try
            {
                gameSaveToken = XmlHelper.DeserializeFromFile<GameSaveToken>(ConstantResource.GameSaveTokenDirectory);
                if (gameSaveToken != null)
                {
                    gameSaveToken.Kind = _cloudKind;
                    gameSaveToken.KelAccount = ConstantResource.CurrentUserAccount;
                }
            }
            catch (Exception e)
            {
            }
            try
            {
                if (gameSaveToken == null)
                {
                    gameSaveToken = new GameSaveToken();
                    gameSaveToken.Kind = _cloudKind;
                    gameSaveToken.KelAccount = ConstantResource.CurrentUserAccount;
                }
                gameSaveToken.Clear(gameSaveToken.Kind);

                await XmlHelper.SerializeAsync(ConstantResource.GameSaveTokenDirectory, gameSaveToken);
            }
            catch (Exception e)
            {
            }

            await GameSaveIxtelinCloudService.SetThirdPartCloudKind(_cloudKind);
        }

        /// <summary>
        /// The read-modify-write keeps whatever else the file held and only passes this kind's
        /// token pair to Set. A new record is created only when the file could not be read.
        /// </summary>
        public async Task SaveToken(string token, string refreshToken)
        {
            GameSaveToken gameSaveToken = null;
            try
            {
                gameSaveToken = XmlHelper.DeserializeFromFile<GameSaveToken>(ConstantResource.GameSaveTokenDirectory);
                if (gameSaveToken != null)
                {
                    gameSaveToken.Set(_cloudKind, token, refreshToken);
                }
            }
            catch (Exception e)
            {
            }
            try
            {
                if (gameSaveToken == null)
                {
                    gameSaveToken = new GameSaveToken();
                    gameSaveToken.Set(_cloudKind, token, refreshToken);
                }
                await XmlHelper.SerializeAsync(ConstantResource.GameSaveTokenDirectory, gameSaveToken);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Dropbox uses the cloud directory on its own, while Google Drive and OneDrive prefix it
        /// with the app directory. For example, app "A/" and cloud "B/" give "B/" for Dropbox and
        /// "A/B/" otherwise. An unknown kind gives null.
        /// </summary>
        public string GetCloudBaseDirectory()
        {
            if (_cloudKind == GameSaveCloudKind.Dropbox)
            {
                return ConstantResource.GameSaveCloudDirectory;
            }
            if (_cloudKind == GameSaveCloudKind.GoogleDrive)
            {
                return ConstantResource.GameSaveAppDirectory + ConstantResource.GameSaveCloudDirectory;
            }
            if (_cloudKind == GameSaveCloudKind.OneDrive)
            {
                return ConstantResource.GameSaveAppDirectory + ConstantResource.GameSaveCloudDirectory;
            }
            return null;
        }
        /// <summary>
        /// Mirrors GetCloudBaseDirectory: Dropbox returns the cloud directory and the other two
        /// providers return only the app directory.
        /// </summary>
        public string GetCloudAppDirectory()
        {
            if (_cloudKind == GameSaveCloudKind.Dropbox)
            {
                return ConstantResource.GameSaveCloudDirectory;
            }
            if (_cloudKind == GameSaveCloudKind.GoogleDrive)
            {
                return ConstantResource.GameSaveAppDirectory;
            }
            if (_cloudKind == GameSaveCloudKind.OneDrive)
            {
                return ConstantResource.GameSaveAppDirectory;
            }
            return null;
        }

        public bool IsLogin()
        {
            if (this.Client == null) return false;

            return this.Client.IsLogin();
        }

        /// <summary>
        /// Login is called synchronously, so the sign-in runs on the caller's thread before
        /// anything is awaited. Only an OK result applies the token. Passing bSave as false leaves
        /// the token file unchanged.
        /// </summary>
        public async Task<bool> LoginAsync(bool bSave = true)
        {
            if (this.Client == null) return false;

            var re = this.Client.Login();
            if (re.CustomErrorCode == CustomErrorCodeEnum.OK)
            {
                this.Client.SetToken(re.Token, re.RefreshToken);

                if (bSave)
                {
                    await SaveToken(re.Token, re.RefreshToken);
                }

                return true;
            }

            return false;
        }

        public async Task<AccountInfoResult> GetAccountInfoAsync()
        {
            if (this.Client == null) return null;

            // Removing before adding stops a second subscription when an earlier call left the
            // handler attached, for example after an exception skipped the later removal.
            this.Client.OnTokenChanged -= Client_OnTokenChanged;
            this.Client.OnTokenChanged += Client_OnTokenChanged;

            var re = await this.Client.GetAccountInfoAsync();

            // Detaching afterwards means token changes raised outside this call are not saved by
            // the handler.
            this.Client.OnTokenChanged -= Client_OnTokenChanged;

            return re;
        }

        public async Task<MetaFileInfoResult> GetMetaFileInfoAsync(string path)
        {
            if (this.Client == null) return null;
            var re = await this.Client.GetMetaFileInfoAsync(path);

            return re;
        }

        public async Task<MetaFileInfosResult> GetChildMetaFilesInfoAsync(string path)
        {
            if (this.Client == null) return null;
            var re = await this.Client.GetChildMetaFilesInfoAsync(path);
            return re;
        }

        public async Task<SyncFilesResult> UploadFileAsync(string cloudPath, string localPath)
        {
            if (this.Client == null) return null;
            var re = await this.Client.UploadFileAsync(cloudPath, localPath);

            return re;
        }

        public async Task<SyncFilesResult> UploadDirectoryAsync(string cloudDirectory, string localDirectory)
        {
            if (this.Client == null) return null;
            var re = await this.Client.UploadDirectoryAsync(cloudDirectory, localDirectory);

            return re;
        }

        public async Task<SyncFilesResult> DownloadFileAsync(string cloudPath, string localPath)
        {
            if (this.Client == null) return null;
            var re = await this.Client.DownloadFileAsync(cloudPath, localPath);

            return re;
        }

        public async Task<DeleteFileResult> DeleteFileAsync(string path)
        {
            if (this.Client == null) return null;
            var re = await this.Client.DeleteFileAsync(path);

            return re;
        }

        /// <summary>
        /// The handler stays attached until RemoveHttpSendProgress is called with the same delegate
        /// instance.
        /// </summary>
        public void SetHttpSendProgress(EventHandler<HttpSendProgressEventArgs> action)
        {
            if (this.Client == null) return;

            this.Client.HttpSendProgress += action;
        }

        public void RemoveHttpSendProgress(EventHandler<HttpSendProgressEventArgs> action)
        {
            if (this.Client == null) return;

            this.Client.HttpSendProgress -= action;
        }

        /// <summary>
        /// Without a client, nothing is cleared, including the token file. A failure to delete the
        /// file is ignored.
        /// </summary>
        public void ClearSession()
        {
            if (this.Client == null) return;

            this.Client.ClearSession();

            try
            {
                File.Delete(ConstantResource.GameSaveTokenDirectory);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The cancellations run one after another, each awaited before the next starts.
        /// </summary>
        public async Task CancelAsync()
        {
            // Cancel all api request
            if (this.Client == null) return;

            await Client.CancelGetAccountInfoAsync();
            await Client.CancelGetMetaFileInfoAsync();
            await Client.CancelGetChildMetaFilesInfoAsync();
            await Client.CancelUploadFileAsync();
            await Client.CancelUploadDirectoryAsync();
            await Client.CancelDownloadFileAsync();
            await Client.CancelDownloadDirectoryAsync();
        }

        public async Task<Tuple<SyncFilesResult, GameSaveSyncInfo>> GetGameCloudInformationAsync(string gameName)
        {
            try
            {
                // For gameName "Foo", the local file is the sync directory plus "Foo.xml". Any old
                // copy is deleted first, so the file read below can only come from this download.
                var pathName = ConstantResource.GameSaveSyncDirectory + gameName + ".xml";
                if (File.Exists(pathName))
                {
                    File.Delete(pathName);
                }

                // For gameName "Foo", the cloud path is the base directory plus "Foo/Foo.xml".
                var cloudPath = GetCloudBaseDirectory() + gameName + "/" + gameName + ".xml";
                // The target is the sync directory, and the parse below expects the file to arrive
                // as pathName. Without a client, the result is null and reading its error code
                // throws into the catch.
                var downloadRe = await DownloadFileAsync(cloudPath, ConstantResource.GameSaveSyncDirectory);
                GameSaveSyncInfo syncInfo = null;
                if (downloadRe.CustomErrorCode == CustomErrorCodeEnum.OK)
                {
                    syncInfo = XmlHelper.DeserializeFromFile<GameSaveSyncInfo>(pathName);
                    if (File.Exists(pathName))
                    {
                        File.Delete(pathName);
                    }
                }
                // syncInfo is null when the download did not return OK, so callers check both
                // tuple items.
                return new Tuple<SyncFilesResult, GameSaveSyncInfo>(downloadRe, syncInfo);
            }
            catch (Exception ex)
            {
                // Any failure is logged and yields a null tuple instead of an exception.
                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] get Cloud Sync file error!  | Exception: " + ex.ToString() + " | ", console:true);
                return null;
            }
        }
    }
}
