/*
 * Declares a detect module for deals events, mostly keyed by game name: search, setting init and
 * change, comments with a double grade, cover and price feedback, price comparison, buy-page
 * navigation, sharing, wishlist add and remove, and recommended or related game clicks.
 */
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
	public interface IDealsDetectModule : IDetectModule
	{
		void InitSetting(bool isNotifyWishlistGame);

		void Search(string key);

		void ChangeSetting(bool isNotifyWishlistGame);

		void AddComment(string gameName, double grade);

		void ComparePrice(string gameName);

		void FeedbackCover(string gameName);

		void FeedbackPrice(string gameName);

		void NavigateToBuyPage(string gameName, string distributor, string url);

		void Share(string gameName, SharingSocialNetworks socialNetwork);

		void AddToWishlist(string gameName);

		void RemoveFromWishlist(string gameName);

		void RecommendedGamesClick(int gameId, string gameName, DealsGameClickTypes type);

		void RelatedGamesClick(int gameId, string gameName, DealsGameClickTypes type);
	}
}
