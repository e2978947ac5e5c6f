/*
 * Shows an update button when the update service holds pending updates, and on click opens the
 * update tip with that list. HasUpdate is computed only in ViewLoad, while Update reads the list
 * again at click time.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.System;
    using Ixtelin.WPF.Library.MVVM;
    using Ixtelin.WPF.Library.MVVM.Command;
    using System;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>Asks the user to update the client: offers the update service's list in the update tip.</summary>
    public class VMUpdateCortex : BaseViewModel
    {
        public const string HasUpdatePropertyName = "HasUpdate";
        private bool _hasUpdate;
        public bool HasUpdate
        {
            get
            {
                return _hasUpdate;
            }
            private set
            {
                if (_hasUpdate == value)
                {
                    return;
                }
                _hasUpdate = value;
                RaisePropertyChanged(HasUpdatePropertyName);
            }
        }

        private RelayCommand _updateCommand;
        public ICommand UpdateCommand
        {
            get { return _updateCommand ?? (_updateCommand = new RelayCommand(Update)); }
        }

        private void Update()
        {
            try
            {
                // Read at click time, so the tip gets the current list; a null or empty list opens
                // nothing.
                var updateList = IxtelinUpdateService.Instance.UpdateList;
                if (updateList != null && updateList.Any())
                {
                    ViewModelLocator.NewUpdateTipVM.Show(updateList);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                UtilityHelper.PrintLog(string.Format("[VR] [VMUpdateCortex] Update failed.\r\n{0}", ex));
            }
        }

        public void ViewLoad()
        {
            var updateList = IxtelinUpdateService.Instance.UpdateList;
            // Not refreshed while the view stays loaded; a list that arrives later shows up on the
            // next load.
            HasUpdate = updateList != null && updateList.Any();
        }

        public void ViewUnload()
        {
        }
    }
}
