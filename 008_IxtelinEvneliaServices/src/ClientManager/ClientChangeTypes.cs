/*
 * Kinds of client change; Added is zero, so it is the default.
 */
namespace Ixtelin.Evnelia.Services.ClientManager
{
	public enum ClientChangeTypes
	{
		Added,
		Removed,
		Updated
	}
}
