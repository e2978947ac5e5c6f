/*
 * Declares VMLegalNotice, a view model that adds no members of its own to BaseViewModel.
 */
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using System.Runtime.CompilerServices;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMLegalNotice : BaseViewModel
    {
    }
}
