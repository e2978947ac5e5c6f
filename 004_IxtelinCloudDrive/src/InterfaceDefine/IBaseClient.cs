/*
 * Declares the shared contract for cloud drive clients: login and token handling, account info,
 * item metadata, listing a folder's children, file and directory upload and download, and delete.
 * Most operations come in three forms: a blocking method, a Task-returning async method, and a
 * Cancel...Async method. Listing children has only the async and cancel forms. Two events let
 * callers follow transfer progress and changes of the token pair.
 */
using System;
using System.Threading.Tasks;

namespace Ixtelin.CloudDrive.InterfaceDefine
{
    /// <summary>
    /// 云端硬碟客户端的共同介面(Dropbox, Google Drive, OneDrive)
    /// </summary>
    public interface IBaseClient
    {
        event EventHandler<HttpSendProgressEventArgs> HttpSendProgress;
        event EventHandler<LoginResult> OnTokenChanged;

        bool IsLogin();
        void ClearSession();
        /// <summary>
        /// Takes an access token together with its refresh token, for example a pair reported
        /// earlier through OnTokenChanged.
        /// </summary>
        void SetToken(string token, string refreshToken);

        LoginResult Login();
        Task<LoginResult> LoginAsync();

        AccountInfoResult GetAccountInfo();
        Task<AccountInfoResult> GetAccountInfoAsync();
        Task CancelGetAccountInfoAsync();

        MetaFileInfoResult GetMetaFileInfo(string filePath);
        Task<MetaFileInfoResult> GetMetaFileInfoAsync(string filePath);
        Task CancelGetMetaFileInfoAsync();

        /// <summary>
        /// No blocking counterpart exists for listing children, unlike the other operations.
        /// </summary>
        Task<MetaFileInfosResult> GetChildMetaFilesInfoAsync(string parentPath);
        Task CancelGetChildMetaFilesInfoAsync();

        SyncFilesResult UploadFile(string cloudPath, string localPath);
        Task<SyncFilesResult> UploadFileAsync(string cloudPath, string localPath);
        Task CancelUploadFileAsync();

        SyncFilesResult UploadDirectory(string cloudDirectoryPath, string localDirectoryPath);
        Task<SyncFilesResult> UploadDirectoryAsync(string cloudDirectoryPath, string localDirectoryPath);
        Task CancelUploadDirectoryAsync();

        SyncFilesResult DownloadFile(string cloudPath, string localPath);
        Task<SyncFilesResult> DownloadFileAsync(string cloudPath, string localPath);
        Task CancelDownloadFileAsync();

        SyncFilesResult DownloadDirectory(string cloudDirectoryPath, string localDirectoryPath);
        Task<SyncFilesResult> DownloadDirectoryAsync(string cloudDirectoryPath, string localDirectoryPath);
        Task CancelDownloadDirectoryAsync();

        DeleteFileResult DeleteFile(string cloudPath);
        Task<DeleteFileResult> DeleteFileAsync(string cloudPath);
        Task CancelDeleteFileAsync();
    }
}
