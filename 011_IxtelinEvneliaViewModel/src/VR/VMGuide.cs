/*
 * Backs a guide page whose single command opens the setup instructions through the view given to
 * LoadView.
 */
using System.Windows;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class VMGuide : BaseViewModel
    {
        public VMGuide()
        {
            // Created eagerly, so StartTutorialCommand is never null and always returns this
            // instance.
            _startTutorialCommand = new RelayCommand(StartTutorial, CanStartTutorial);
        }

        #region View

        private FrameworkElement _view;

        #endregion

        #region Commands

        #region StartTutorialCommand

        RelayCommand _startTutorialCommand;

        /// <summary>
        /// Gets the StartTutorialCommand.
        /// </summary>
        public ICommand StartTutorialCommand
        {
            get { return _startTutorialCommand; }
        }

        /// <summary>
        /// Method to invoke when the StartTutorialCommand command is executed.
        /// </summary>
        private void StartTutorial()
        {
            // Reads _view once so the null check and the navigation use the same reference, even
            // if UnloadView clears the field in between.
            FrameworkElement v = _view;
            if (v != null)
                NavigationCommands.GoToPage.Execute(new VMSetupInstructions(), v);
        }

        /// <summary>
        /// Method to check whether the StartTutorialCommand command can be executed.
        /// </summary>
        private bool CanStartTutorial()
        {
            // Always true, so the command stays enabled whether or not a view is loaded.
            return true;
        }

        #endregion //StartTutorialCommand

        #endregion

        #region load/unload

        public void LoadView(FrameworkElement view)
        {
            _view = view;
        }

        public void UnloadView()
        {
            _view = null;
        }

        #endregion
    }
}
