// Stand-in for Ixtelin.WPF.Library's BaseViewModel: MvvmLight's ViewModelBase wired to the shared Messenger.Default, plus RaisePropertyChanging, ParentVM and Index.
using System.ComponentModel;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.WPF.Library.MVVM
{
    public class BaseViewModel : GalaSoft.MvvmLight.ViewModelBase, IBaseViewModel, INotifyPropertyChanging
    {
        private IBaseViewModel _parentVM;
        private int _index;

        public BaseViewModel()
            : base(Messenger.Default)
        {
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public IBaseViewModel ParentVM
        {
            get { return _parentVM; }
            set { Set(() => ParentVM, ref _parentVM, value); }
        }

        /// <summary>Order of the page among its siblings (slide transitions compare it).</summary>
        public int Index
        {
            get { return _index; }
            set { Set(() => Index, ref _index, value); }
        }

        protected virtual void RaisePropertyChanging(string propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>Tells bindings that the named property (all of them when empty) has to be read again.</summary>
        public void InvalidateProperty(string propertyName = "")
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
