/*
 * Declares media and sharing services for recorded game content. It lists recording files, checks
 * token expiry and builds login URIs for Facebook, YouTube and Twitter, stores tokens from the
 * login feedback URI, shares text and media with matching cancel calls, and shows several prompts.
 * Share progress and completion arrive through two ShareFileInfoBase events. Twitter's login and
 * token calls are async; the Facebook and YouTube ones are synchronous.
 */
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Model.FPS;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace Ixtelin.Evnelia.Model
{
	public interface IGamecastMedias
	{
		string ConfigDirectory
		{
			get;
		}

		event EventHandler<ShareFileInfoBase> OnShareProcessChaged;

		event EventHandler<ShareFileInfoBase> OnShareProcessComplete;

		IEnumerable<MediaFileInfo> GetRecordingFiles(string gameName = "", MediaTypes type = MediaTypes.All);

		Task<bool> IsFacebookTokenTimeout();

		Task<bool> IsYoutubeTokenTimeout();

		Task<bool> IsTwitterTokenTimeout();

		Uri GetFacebookLoginUri();

		Uri GetYoutubeLoginUri();

		Task<Uri> GetTwitterLoginUri();

		AuthResults SetFacebookToken(Uri feedbackFragment);

		AuthResults SetYoutubeToken(Uri feedbackFragment, string documentTitle);

		Task<AuthResults> SetTwitterToken(Uri feedbackFragment);

		Task<bool> ShareTextToTwitter(string content);

		/// <summary>
		/// Unlike ShareTextToTwitter, this returns a nullable bool, so callers must handle null as
		/// well as true and false.
		/// </summary>
		Task<bool?> ShareTextToFaceBox(string content);

		bool ShareMediaToFaceBook(string name, string fullPath, string title, string description, ShareCommandType type);

		void CancelShareMediaToFaceBook(string fullPath, ShareCommandType type);

		bool ShareMediaToYouTube(string name, string fullPath, string title, string description, ShareCommandType type = ShareCommandType.ShareVideoToYouTube);

		void CancelShareMediaToYouTube(string fullPath, ShareCommandType type = ShareCommandType.ShareVideoToYouTube);

		bool SharePictureToTwitter(string fullPath, string description, ShareCommandType type = ShareCommandType.SharePictureToTwitter);

		void CancelSharePictureToTwitter(string fullPath, ShareCommandType type = ShareCommandType.SharePictureToTwitter);

		void ShowUpgradToPro();

		void ShowReactiveInfo();

		void ShowGameSwitchingWin();

		bool GetIfFirstTimeStream();

		void SetStreamAndRecordInfoTipStatus(bool isShow);
	}
}
