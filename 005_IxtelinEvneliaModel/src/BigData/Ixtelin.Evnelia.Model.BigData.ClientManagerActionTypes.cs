/*
 * Install and Cancel actions for client manager records.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum ClientManagerActionTypes
	{
		Install,
		Cancel
	}
}
