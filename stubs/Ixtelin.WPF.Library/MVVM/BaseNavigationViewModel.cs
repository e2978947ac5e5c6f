// Stand-in for Ixtelin.WPF.Library's BaseNavigationViewModel: a view model that hosts pages (the active page's VM and the current page key).
namespace Ixtelin.WPF.Library.MVVM
{
    public class BaseNavigationViewModel : BaseViewModel
    {
        private IBaseViewModel _activeVM;
        private object _currentPage;

        public IBaseViewModel ActiveVM
        {
            get { return _activeVM; }
            set { Set(() => ActiveVM, ref _activeVM, value); }
        }

        public object CurrentPage
        {
            get { return _currentPage; }
            set { Set(() => CurrentPage, ref _currentPage, value); }
        }
    }
}
