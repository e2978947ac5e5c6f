/*
 * Shared rating bounds and comment limit; const, so compiled into callers.
 */
namespace Ixtelin.Evnelia.Services.GameStore
{
	public static class GameStoreSettings
	{
		public const int MinRatingScore = 1;
		public const int MaxRatingScore = 5;
		public const int MaxCommentCharacterCount = 512;
	}
}
