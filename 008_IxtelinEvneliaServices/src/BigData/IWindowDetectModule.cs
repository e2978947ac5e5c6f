/*
 * Extends IDetectModule with parameterless window-state calls, each naming its trigger: main UI,
 * systray or auto.
 */
namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IWindowDetectModule : IDetectModule
    {
        void MaximumViaMainUI();
        void NormalSizeViaMainUI();
        void HideViaMainUI();
        void HideViaAuto();
        void ShowViaSystray();
        void ShowViaSystrayMinWindow();
        void ShowViaAuto();
    }
}
