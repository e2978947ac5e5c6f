/*
 * Relays a wrapper's property-change notifications to listeners on the UI thread. The constructor
 * subscribes through PropertyChangedEventManager, a weak event, so the wrapper does not keep the
 * agent alive. The empty property name means every change is forwarded under its original name.
 * Subclasses expose properties with those same names so bindings re-read them.
 */
using System.ComponentModel;

namespace Ixtelin.Evnelia.Model.VR
{
    public class VRModelAgent : INotifyPropertyChanged
    {
        #region Wrapper

        private VRModelWrapper _wrapper;
        public VRModelWrapper Wrapper
        {
            get
            {
                return _wrapper;
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event inline when already on the UI dispatcher. Otherwise it queues the event
        /// with BeginInvoke, so the calling background thread never waits for handlers.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            // The delegate is copied so that a concurrent unsubscribe cannot null it between the
            // check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                global::System.Windows.Threading.Dispatcher dispatcher = Ixtelin.WPF.Library.MVVM.Threading.DispatcherHelper.UIDispatcher;
                if (dispatcher.CheckAccess())
                {
                    handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
                else
                {
                    dispatcher.BeginInvoke(handler, this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        #endregion

        public VRModelAgent(VRModelWrapper wrapper)
        {
            _wrapper = wrapper;
            PropertyChangedEventManager.AddHandler(_wrapper, _wrapper_PropertyChanged, string.Empty);
        }

        private void _wrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
        }
    }
}
