/*
 * Declares one notification carrying the first- and second-level pages after a navigation change.
 */
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
    public interface INavigationBarDetectModule : IDetectModule
    {
        void PageChanged(object firstLevelPage, object secondLevelPage);
    }
}
