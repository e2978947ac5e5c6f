// Stand-in for the maker's VR store client library (Ixtelin.VR): its Commons, the change-notifying base its callers'
// small models derive from (RaisePropertyChanged by name).
using System.ComponentModel;

namespace Ixtelin.VR.Commons
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
