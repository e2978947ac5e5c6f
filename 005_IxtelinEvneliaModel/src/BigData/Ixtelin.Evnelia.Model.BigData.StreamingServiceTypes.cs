/*
 * Streaming services, with CustomRTMP as the last member.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum StreamingServiceTypes
	{
		Twitch,
		Youtube,
		Azubu,
		IxtelinTV,
		Hitbox,
		CustomRTMP
	}
}
