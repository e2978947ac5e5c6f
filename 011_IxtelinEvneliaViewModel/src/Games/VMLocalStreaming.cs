using Ixtelin.WPF.Library.MVVM;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Services.Games;
using System.Runtime.CompilerServices;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.WPF.Library.Controls.DialogBox;
using Ixtelin.Evnelia.Model.Telemetry;
using Ixtelin.Evnelia.ViewModel.NotInstalled;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    public class VMLocalStreaming : BaseViewModel
    {
        public VMLocalStreaming()
        {
        }
    }
}
