/*
 * Base for objects that wrap a VR model, giving them a Model property and change notification.
 * Each notification is raised on its own thread-pool task, so handlers run off the caller's thread
 * in no guaranteed order. A handler may also read a value newer than the one that triggered it;
 * VRModelAgent moves these events back to the UI thread.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Model.VR
{
    public class VRModelWrapper : INotifyPropertyChanged
    {
        #region Model

        public const string ModelPropertyName = "Model";

        private VRModel _model;
        public VRModel Model
        {
            get
            {
                return _model;
            }

            set
            {
                if (_model == value)
                {
                    return;
                }

                _model = value;
                NotifyPropertyChanged(ModelPropertyName);
            }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// The field is set directly, so no notification is raised for the initial model.
        /// </summary>
        public VRModelWrapper(VRModel model)
        {
            _model = model;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // The delegate is copied before the check, and the lambda captures this copy, so a
            // later unsubscribe does not affect a task already queued.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                Task.Run(() =>
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                });
            }
        }

        #endregion
    }
}
