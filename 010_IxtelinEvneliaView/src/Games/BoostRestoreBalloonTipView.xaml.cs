/*
 * Code-behind for a balloon-tip control that binds to a locator-provided view model and shrinks
 * its Host element on screens below 1920x1080.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Games
{
    /// <summary>
    /// Interaction logic for BoostRestoreBalloonTipView.xaml
    /// </summary>
    public partial class BoostRestoreBalloonTipView : UserControl
    {
        public BoostRestoreBalloonTipView()
        {
            InitializeComponent();
            this.DataContext = ViewModel.ViewModelLocator.RestoreProgressBalloonTipVM;

            // re-position at screen resolution < 1920x1080
            if (SystemParameters.PrimaryScreenWidth < 1920d || SystemParameters.PrimaryScreenHeight < 1080d)
            {
                // The smaller ratio fits both dimensions and keeps proportions; for example,
                // 1366x768 gives about 0.711, so a 400-wide Host becomes about 284.
                double ratio = Math.Min(SystemParameters.PrimaryScreenWidth / 1920d, SystemParameters.PrimaryScreenHeight / 1080d);
                // Host needs an explicit Width and Height in markup, since unset values are NaN
                // and stay NaN.
                Host.Width = ratio * Host.Width;
                Host.Height = ratio * Host.Height;
            }
        }
    }
}
