/*
 * Gives the VR view models a shared offline check and an offline notice. The network state is read
 * from the application bar view model stored in DataRepository under "AppBarVM". When that entry
 * is missing or is not a VMApplicationBar, the app is treated as online.
 */
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.VR;
using Ixtelin.VR.Commons;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.Controls;
using Ixtelin.WPF.Library.Logging;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library.MVVM.Threading;
using System.Windows;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public static class VRViewModelHelper
    {
        public static bool CheckIsOffline()
        {
            var theAppBarVM = DataRepository.Default["AppBarVM"] as VMApplicationBar;
            if (theAppBarVM != null && theAppBarVM.NetworkStatus == Ixtelin.Evnelia.Model.System.NetworkStatus.Offline)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true after showing the localized offline tip in the shared dialog, so that
        /// callers can stop the operation; otherwise it shows nothing.
        /// </summary>
        public static bool ShowOfflineMessage()
        {
            if (CheckIsOffline())
            {
                ShowMessageDialog("OfflineNetworkOperateTip");
                return true;
            }
            return false;
        }

        static void ShowMessageDialog(string messageKey)
        {
            VMDialogWindow dialogVM = ViewModelLocator.DialogWindowVM;
            dialogVM.Content = UtilityHelper.GetStringResources(messageKey);
            dialogVM.Show();
        }
    }
}
