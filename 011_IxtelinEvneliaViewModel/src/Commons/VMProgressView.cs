using Ixtelin.WPF.Library.MVVM;

namespace Ixtelin.Evnelia.ViewModel.Commons
{
    /// <summary>
    /// The busy indicator shown as a modal window while a long task runs, with the tip of what it is doing.
    /// </summary>
    public class VMProgressView : BaseViewModel
    {
        public const string ProgressTipPropertyName = "ProgressTip";

        private string _progressTip;

        public string ProgressTip
        {
            get { return _progressTip; }
            set
            {
                if (_progressTip != value)
                {
                    _progressTip = value;
                    RaisePropertyChanged(ProgressTipPropertyName);
                }
            }
        }
    }
}
