/*
 * Declares notifications for optimizing (custom or not), two revert targets, and tweak import or
 * export.
 */
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
    public interface ITweaksDetectModule : IDetectModule
    {
        void Optimize(bool isCustom);
        void RevertToWindowsDefault();
        void RevertToIxtelinDefault();
        void ImportTweaks();
        void ExportTweaks();
    } 
}
