/*
 * A product thumbnail that shows a short info panel at rest and a detail panel while the pointer
 * is over it. It also works as a click-to-command button. A left press captures the mouse, and the
 * release raises Command with CommandParameter only if capture is still held and the pointer is
 * still over the control. Dragging off the control before releasing therefore cancels the click.
 */
namespace Ixtelin.Evnelia.View.VR.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// ProductThumbnailItemDetail.xaml 的交互逻辑
    /// </summary>
    public partial class ProductThumbnailItemDetail : UserControl
    {
        public ProductThumbnailItemDetail()
        {
            InitializeComponent();
            // Starts in the same state that MouseLeave restores, so the detail panel appears only
            // during hover.
            SimpleInfo.Visibility = System.Windows.Visibility.Visible;
            DetailInfo.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 命令
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ProductThumbnailItemDetail), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Does nothing when Command is null or when CanExecute rejects the current parameter.
        /// </summary>
        private void RaiseCommand()
        {
            ICommand command = this.Command;
            object commandParameter = this.CommandParameter;
            if (command != null)
            {
                if (command.CanExecute(commandParameter))
                {
                    command.Execute(commandParameter);
                }
            }
        }

        /// <summary>
        /// 命令参数
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ProductThumbnailItemDetail), new PropertyMetadata(null));

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            SimpleInfo.Visibility = System.Windows.Visibility.Collapsed;
            DetailInfo.Visibility = System.Windows.Visibility.Visible;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            SimpleInfo.Visibility = System.Windows.Visibility.Visible;
            DetailInfo.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture routes the matching button-up to this control even if the pointer has moved
            // outside it.
            CaptureMouse();
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release without capture, such as one whose press began elsewhere, is ignored.
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();

                // Releasing outside the control after pressing inside it releases capture without
                // executing the command.
                if (IsMouseOver)
                {
                    RaiseCommand();
                }
            }
        }
    }
}
