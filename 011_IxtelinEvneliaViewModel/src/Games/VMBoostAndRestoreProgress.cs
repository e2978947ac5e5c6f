/*
 * Holds two bindable values, an integer restore progress and a tip string, and raises change
 * notification through the inherited RaisePropertyChanged whenever either one changes. Each setter
 * passes its own name constant, so bindings are notified under that exact name.
 */
using Ixtelin.WPF.Library.MVVM;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    public class VMBoostAndRestoreProgress : BaseViewModel
    {
        #region RestoreProgress

        public const string RestoreProgressPropertyName = "RestoreProgress";

        private int _restoreProgress;
        public int RestoreProgress
        {
            get
            {
                return _restoreProgress;
            }
            set
            {
                // An equal value is ignored, so assigning the current progress again raises no
                // notification.
                if (_restoreProgress != value)
                {
                    _restoreProgress = value;
                    RaisePropertyChanged(RestoreProgressPropertyName);
                }
            }
        }

        #endregion

        #region Tips

        public const string BoostOrRestoreTipPropertyName = "BoostOrRestoreTip";

        private string _boostOrRestoreTip;
        public string BoostOrRestoreTip
        {
            get
            {
                return _boostOrRestoreTip;
            }
            set
            {
                // String != compares text, not references, so an equal string from elsewhere also
                // raises nothing.
                if (_boostOrRestoreTip != value)
                {
                    _boostOrRestoreTip = value;
                    RaisePropertyChanged(BoostOrRestoreTipPropertyName);
                }
            }
        }

        #endregion

    }
}
