/*
 * Holds one driver entry for data binding: names, old and new version, date, description, download
 * URL and a selection flag. Every field starts as an empty string or false, so nothing is null
 * until a caller assigns null. Each setter compares the new value with the stored one and returns
 * without notifying when they match. Otherwise it stores the value and raises a property-changed
 * notification through the ObservableObject base, using the matching name constant. NewVersion
 * also raises a changing notification before it stores the value.
 */
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.Core
{
    public class DriverItem : ObservableObject
    {
        #region Consts

        /// <summary>
        /// These strings are the names passed to the change notifications. Each must equal its
        /// property's name, or bindings watching that property won't see the change.
        /// </summary>
        public const string NamePropertyName = "Name";
        public const string OldVersionPropertyName = "OldVersion";
        public const string NewVersionPropertyName = "NewVersion";
        public const string NewDatePropertyName = "NewDate";
        public const string DescribePropertyName = "Describe";
        public const string DownloadURLPropertyName = "DownloadURL";
        public const string IsSelectedPropertyName = "IsSelected";

        #endregion

        #region Fields

        /// <summary>
        /// Starting from string.Empty instead of null means bound views and comparisons get an
        /// empty text, not null, for any property never set.
        /// </summary>
        private string _name = string.Empty;
        private string _oldVersion = string.Empty;
        private string _newVersion = string.Empty;
        private string _newDate = string.Empty;
        private string _describe = string.Empty;
        private string _downloadURL = string.Empty;
        private bool _isSelected = false;

        #endregion

        #region Properties

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // String inequality compares characters, not references. Assigning "1.0" over an
                // equal "1.0" therefore raises no notification.
                if (_name != value)
                {
                    _name = value;

                    // Update bindings, no broadcast
                    RaisePropertyChanged(NamePropertyName);
                }
            }
        }

        public string OldVersion
        {
            get
            {
                return _oldVersion;
            }
            set
            {
                if (_oldVersion != value)
                {
                    _oldVersion = value;

                    // Update bindings, no broadcast
                    RaisePropertyChanged(OldVersionPropertyName);
                }
            }
        }

        public string NewVersion
        {
            get
            {
                return _newVersion;
            }
            set
            {
                if (_newVersion != value)
                {
                    // Only this property signals before the change. The field still holds the
                    // previous version while the changing notification runs.
                    RaisePropertyChanging(NewVersionPropertyName);
                    _newVersion = value;

                    // Update bindings, no broadcast
                    RaisePropertyChanged(NewVersionPropertyName);
                }
            }
        }

        public string NewDate
        {
            get
            {
                return _newDate;
            }
            set
            {
                if (_newDate != value)
                {
                    _newDate = value;

                    // Update bindings, no broadcast
                    RaisePropertyChanged(NewDatePropertyName);
                }
            }
        }

        public string Describe
        {
            get
            {
                return _describe;
            }
            set
            {
                if (_describe != value)
                {
                    _describe = value;

                    // Update bindings, no broadcast
                    RaisePropertyChanged(DescribePropertyName);
                }
            }
        }

        public string DownloadURL
        {
            get
            {
                return _downloadURL;
            }
            set
            {
                if (_downloadURL != value)
                {
                    _downloadURL = value;

                    // Update bindings, no broadcast
                    RaisePropertyChanged(DownloadURLPropertyName);
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Setting true when the item is already selected, or false when it isn't, raises
                // nothing. Repeated toggles from a view only notify on a real flip.
                if (_isSelected != value)
                {
                    _isSelected = value;

                    // Update bindings, no broadcast
                    RaisePropertyChanged(IsSelectedPropertyName);
                }
            }
        }

        #endregion
    }
}
