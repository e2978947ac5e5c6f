/*
 * Extends IDetectModule with parameterless calls for startup and two separate quit routes.
 */
using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IApplicationLifecycleDetectModule : IDetectModule
    {
        void Startup();
        void QuitViaMainUI();
        void QuitViaSystray();
    }
}
