/*
 * Opens a modal preview-overlay window. The command is built once and can always run, because
 * CanShowPreviewOverlay returns true. Each execution creates a new VMPreviewOverlay and passes it
 * to the main window's ShowModalWindow.
 */
using Ixtelin.WPF.Library.MVVM.Command;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class VMPreview : SlideBaseViewModel
    {
        RelayCommand _showPreviewOverlayCommand;
        public ICommand ShowPreviewOverlayCommand
        {
            get
            {
                return _showPreviewOverlayCommand ?? (_showPreviewOverlayCommand = new RelayCommand(ShowPreviewOverlay, CanShowPreviewOverlay));
            }
        }

        public void ShowPreviewOverlay()
        {
            VMPreviewOverlay vm = new VMPreviewOverlay();
            ViewModelLocator.MainWindowVM.ShowModalWindow(vm, true, null);
        }

        public bool CanShowPreviewOverlay()
        {
            return true;
        }
    }
}
