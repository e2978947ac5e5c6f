/*
 * Observable key/value pair with an optional source object; only Value raises change
 * notifications, with a changing event before the write and a changed event after it.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{

    public class EnumItem : Ixtelin.WPF.Library.ObservableObject
    {
        public const string ValuePropertyName = "Value";

        private string _value;
        
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                {
                    return;
                }

                RaisePropertyChanging(ValuePropertyName);
                _value = value;
                RaisePropertyChanged(ValuePropertyName);
            }
        }

        public string Key { get; set; }

        public object SourceObject { get; set; }
    }
}
