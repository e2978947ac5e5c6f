using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Ixtelin.Evnelia.Services.WindowsSystem;
using Ixtelin.Evnelia.ViewModel;

namespace Ixtelin.Evnelia.GUI
{
    /// <summary>
    /// The main window: shows <c>ViewModelLocator.MainWindowVM.ActiveVM</c> and carries out the AppCommands
    /// that view models send to <c>Application.Current.MainWindow</c>.
    /// </summary>
    public partial class MainWindow : Window
    {
        private SuspensionWindow _suspensionWindow;

        public MainWindow()
        {
            InitializeComponent();

            // The gamepad drives the focused element of this window (GamepadDevice starts it once the window is loaded).
            Gamepad.PrimaryDevice = new GamepadDevice(this);
            Gamepad.Initialize();
            ((VMMainWindow)DataContext).PropertyChanged += MainWindowVM_PropertyChanged;
        }

        /// <summary>
        /// Opens and closes the suspension window as VMMainWindow.IsShowSuspensionWindow says, over its SuspensionVM.
        /// </summary>
        private void MainWindowVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != VMMainWindow.IsShowSuspensionWindowPropertyName)
            {
                return;
            }
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                var vm = (VMMainWindow)DataContext;
                if (vm.IsShowSuspensionWindow && _suspensionWindow == null)
                {
                    _suspensionWindow = new SuspensionWindow { DataContext = vm.SuspensionVM };
                    _suspensionWindow.Show();
                }
                else if (!vm.IsShowSuspensionWindow && _suspensionWindow != null)
                {
                    _suspensionWindow.Close();
                    _suspensionWindow = null;
                }
            }));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The window's own close button quits the program the same way as AppCommands.Close.
            if (!App.Current.IsExiting)
            {
                e.Cancel = true;
                App.Current.Quit();
            }
            base.OnClosing(e);
        }

        private void ShowCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Activate();
        }

        private void HideCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Hide();
        }

        private void MinimizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void MaximizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        private void NormalCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            App.Current.Quit();
        }
    }
}
