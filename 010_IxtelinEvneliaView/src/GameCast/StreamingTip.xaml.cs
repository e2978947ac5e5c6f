/*
 * Shows the current streaming state in a small tip control and converts a StreamingStatus into its
 * localized label. StreamingTip does not use an inherited DataContext. On its first Loaded it
 * binds to the shared StreamingStatusShower instance, then unsubscribes, so later loads keep that
 * same context. StreamStatusToStringConverter is one-way and is meant for bindings on that
 * context.
 */
using Ixtelin.Evnelia.ViewModel.GameCast;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.WPF.Library.MVVM;


namespace Ixtelin.Evnelia.View.GameCast
{
    /// <summary>
    /// StreamingTip.xaml 的交互逻辑
    /// </summary>
    public partial class StreamingTip : UserControl
    {
        public StreamingTip()
        {
            this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(StreamingTip_Loaded);
        }

        /// <summary>
        /// Assigning DataContext here replaces whatever the parent would pass down. Removing the
        /// handler means a control taken out of the visual tree and added back is not assigned a
        /// second time.
        /// </summary>
        private void StreamingTip_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = StreamingStatusShower.Instance;
            this.Loaded -= StreamingTip_Loaded;
        }
    }

    public class StreamStatusToStringConverter : IValueConverter
    {
        /// <summary>
        /// A null or non-StreamingStatus value, and any status not listed, gives an empty string.
        /// Connecting and Connected share the same label. The text comes from the application-wide
        /// resource dictionary, so it follows the active language resources.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (!(value is StreamingStatus))
            {
                return string.Empty;
            }

            switch ((StreamingStatus)value)
            {
                case StreamingStatus.Live:
                    return Application.Current.Resources["GameCast_NowStreaming_normal"];
                case StreamingStatus.Connecting:
                    return Application.Current.Resources["GameCast_Connecting_normal"];
                case StreamingStatus.Connected:
                    return Application.Current.Resources["GameCast_Connecting_normal"];
                case StreamingStatus.LiveStarting:
                    return Application.Current.Resources["GameCast_LiveStarting_normal"];
                case StreamingStatus.Publishing:
                    return Application.Current.Resources["GameCast_Publishing_normal"];
                case StreamingStatus.Ready:
                    return Application.Current.Resources["GameCast_Ready_normal"];
                case StreamingStatus.TestingBandwidth:
                    return Application.Current.Resources["GameCast_TestingBandwidth_normal"];
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// One-way only; converting a label back to a status throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
