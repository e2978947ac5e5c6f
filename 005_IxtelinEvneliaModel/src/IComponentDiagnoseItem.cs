/*
 * Declares one call returning a ComponentDiagnoseInfo for a diagnose item.
 */
namespace Ixtelin.Evnelia.Model
{
	public interface IComponentDiagnoseItem
	{
		ComponentDiagnoseInfo GetInfo();
	}
}
