/*
 * Empty view model for the local streaming page. It adds no state or commands beyond what
 * BaseViewModel provides.
 */
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Services.Games;
using System.Runtime.CompilerServices;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.ViewModel.GameStore;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    public class VMLocalStreaming : BaseViewModel
    {
        public VMLocalStreaming()
        {
        }
    }
}
