/*
 * Extends IDetectModule with calls for optimizing, two kinds of revert, and importing and
 * exporting tweaks.
 */
using Ixtelin.Evnelia.Common.Avro;
using Ixtelin.Evnelia.Model.BigData;

namespace Ixtelin.Evnelia.Services.BigData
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
