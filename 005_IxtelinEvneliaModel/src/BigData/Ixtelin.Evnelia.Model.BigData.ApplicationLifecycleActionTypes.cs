/*
 * Startup and Quit actions for application lifecycle records.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum ApplicationLifecycleActionTypes
	{
		Startup,
		Quit
	}
}
