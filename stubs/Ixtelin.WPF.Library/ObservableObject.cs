// Stand-in for Ixtelin.WPF.Library's ObservableObject: MvvmLight's ObservableObject (RaisePropertyChanged, Set) plus RaisePropertyChanging.
using System.ComponentModel;
using System.Xml.Serialization;

namespace Ixtelin.WPF.Library
{
    // Its own XML type name: MvvmLight's base has the same short name, and XmlSerializer refuses two types of one name.
    [XmlType("IxtelinObservableObject")]
    public class ObservableObject : GalaSoft.MvvmLight.ObservableObject, INotifyPropertyChanging
    {
        public event PropertyChangingEventHandler PropertyChanging;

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
