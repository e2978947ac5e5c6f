/*
 * Holds the access and refresh tokens for up to three cloud storage providers, together with the
 * selected provider kind and an account field. Set stores one provider's token pair, and Clear
 * blanks the pairs of the other two providers.
 */
using Ixtelin.Evnelia.Model.Utilities;

namespace Ixtelin.Evnelia.Services.Utilities
{
    public class GameSaveToken
    {
        public GameSaveCloudKind Kind { get; set; }
        public string KelAccount { get; set; }
        public string DropboxToken { get; set; }
        public string DropboxRefreshToken { get; set; }
        public string GoogleDriveToken { get; set; }
        public string GoogleDriveRefreshToken { get; set; }
        public string OneDriveToken { get; set; }
        public string OneDriveRefreshToken { get; set; }

        /// <summary>
        /// Every token starts as null and Kind starts as NotInit until a caller sets them.
        /// </summary>
        public GameSaveToken()
        {
            this.Kind = GameSaveCloudKind.NotInit;
            this.KelAccount = null;
            this.DropboxToken = null;
            this.DropboxRefreshToken = null;
            this.GoogleDriveToken = null;
            this.GoogleDriveRefreshToken = null;
            this.OneDriveToken = null;
            this.OneDriveRefreshToken = null;
        }

        /// <summary>
        /// Updates only the pair for the given provider. Kind is not changed, and any other kind
        /// value is ignored.
        /// </summary>
        public void Set(GameSaveCloudKind kind, string token, string refreshToken)
        {
            switch (kind)
            {
                case GameSaveCloudKind.Dropbox:
                    this.DropboxToken = token;
                    this.DropboxRefreshToken = refreshToken;
                    break;
                case GameSaveCloudKind.GoogleDrive:
                    this.GoogleDriveToken = token;
                    this.GoogleDriveRefreshToken = refreshToken;
                    break;
                case GameSaveCloudKind.OneDrive:
                    this.OneDriveToken = token;
                    this.OneDriveRefreshToken = refreshToken;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 清空其他云
        /// </summary>
        public void Clear(GameSaveCloudKind kind)
        {
            // Leaves the given provider's tokens untouched. Cleared tokens become empty strings
            // rather than null, unlike the constructor's initial values. NotInit and other kinds
            // clear nothing.
            switch (kind)
            {
                case GameSaveCloudKind.Dropbox:
                    this.GoogleDriveToken = "";
                    this.GoogleDriveRefreshToken = "";
                    this.OneDriveToken = "";
                    this.OneDriveRefreshToken = "";
                    break;
                case GameSaveCloudKind.GoogleDrive:
                    this.DropboxToken = "";
                    this.DropboxRefreshToken = "";
                    this.OneDriveToken = "";
                    this.OneDriveRefreshToken = "";
                    break;
                case GameSaveCloudKind.OneDrive:
                    this.DropboxToken = "";
                    this.DropboxRefreshToken = "";
                    this.GoogleDriveToken = "";
                    this.GoogleDriveRefreshToken = "";
                    break;
                default:
                    break;
            }
        }
    }
}
