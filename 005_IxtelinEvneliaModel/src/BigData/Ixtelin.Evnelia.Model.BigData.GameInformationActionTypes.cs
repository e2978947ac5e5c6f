/*
 * Game information actions, from favorites and manual adds to Changed and Init.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum GameInformationActionTypes
	{
		AddToFavorite,
		RemoveFromFavorite,
		AddManually,
		AddManuallyFailed,
		Delete,
		Changed,
		Init
	}
}
