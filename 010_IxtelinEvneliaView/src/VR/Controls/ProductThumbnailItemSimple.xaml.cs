/*
 * A product thumbnail that works as a click-to-command button and can show a hover decoration.
 * Pressing the left button captures the mouse. Releasing it raises Command with CommandParameter
 * only if capture was held and the pointer is still over the control. Entering and leaving the
 * control show and hide HoverDecorator, but only while IsEnableMouseOver is true.
 */
namespace Ixtelin.Evnelia.View.VR.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// ProductThumbnailItemSimple.xaml 的交互逻辑
    /// </summary>
    public partial class ProductThumbnailItemSimple : UserControl
    {
        /// <summary>
        /// 命令
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ProductThumbnailItemSimple), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Skips execution when Command is null or when its CanExecute rejects the current
        /// parameter.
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

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ProductThumbnailItemSimple), new PropertyMetadata(null));

        /// <summary>
        /// 指示是否启用MouseOver效果
        /// </summary>
        public bool IsEnableMouseOver
        {
            get { return (bool)GetValue(IsEnableMouseOverProperty); }
            set { SetValue(IsEnableMouseOverProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the hover effect is on unless a user of the control turns it off.
        /// </summary>
        public static readonly DependencyProperty IsEnableMouseOverProperty = DependencyProperty.Register("IsEnableMouseOver", typeof(bool), typeof(ProductThumbnailItemSimple), new PropertyMetadata(true));

        public ProductThumbnailItemSimple()
        {
            InitializeComponent();
            // The decorator stays hidden until the pointer enters with IsEnableMouseOver set.
            HoverDecorator.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture makes the later button-up arrive here even if the pointer has left the
            // control.
            CaptureMouse();
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();

                // Pressing inside and releasing outside only releases capture, so the click is
                // cancelled.
                if (IsMouseOver)
                {
                    RaiseCommand();
                }
            }
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsEnableMouseOver)
            {
                HoverDecorator.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // The flag is checked again on leave, so a decorator shown while the flag was true is
            // left as it is if the flag has since become false.
            if (IsEnableMouseOver)
            {
                HoverDecorator.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
