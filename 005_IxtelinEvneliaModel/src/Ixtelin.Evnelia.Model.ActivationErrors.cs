/*
 * Activation error codes, with None first as the zero value.
 */
namespace Ixtelin.Evnelia.Model
{
	public enum ActivationErrors
	{
		None,
		Http,
		WrongKey,
		System,
		UsedKey,
		LifeTimeKey,
		BeyondTime,
		BeyondTimeMonth,
		MachineNotFound,
		NotInitialized,
		UserNotFound
	}
}
