/*
 * Adds paging and error-display state on top of BaseVMLoading for the store pages that derive from
 * it, raising change notifications under the names held in the public constants.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// A store page that loads its games page by page (CurrentPage counts from 0, -1 before the first page) and shows
    /// an error message in place of the list.
    /// </summary>
    public class BaseVMPaged : BaseVMLoading
    {
        /// <summary>
        /// Page size for derived pages: 10 unless a derived class changes it.
        /// </summary>
        protected int pageSize = 10;

        public const string CurrentPagePropertyName = "CurrentPage";
        private int _currentPage = -1;
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                // Like the other setters here, this raises a change only when the value really
                // differs, using the matching name constant.
                if (_currentPage == value)
                    return;
                _currentPage = value;
                RaisePropertyChanged(CurrentPagePropertyName);
            }
        }

        public const string ErrorMessagePropertyName = "ErrorMessage";
        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage == value)
                    return;
                _errorMessage = value;
                RaisePropertyChanged(ErrorMessagePropertyName);
            }
        }

        public const string IsShowErrMessagePropertyName = "IsShowErrMessage";
        /// <summary>
        /// Separate from ErrorMessage, so text can be set or kept without being shown.
        /// </summary>
        private bool _isShowErrMessage;
        public bool IsShowErrMessage
        {
            get { return _isShowErrMessage; }
            set
            {
                if (_isShowErrMessage == value)
                    return;
                _isShowErrMessage = value;
                RaisePropertyChanged(IsShowErrMessagePropertyName);
            }
        }
    }
}
