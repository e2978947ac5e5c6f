/*
 * Declares a navigation view model with only an empty constructor, so every behaviour it has comes
 * from BaseNavigationViewModel.
 */
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.Logging;
using System.Windows;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Emily.Common;

namespace Ixtelin.Evnelia.ViewModel
{
    public class VMSignUpOrLogin : BaseNavigationViewModel
    {
        public VMSignUpOrLogin()
        {
        }
    }
}
