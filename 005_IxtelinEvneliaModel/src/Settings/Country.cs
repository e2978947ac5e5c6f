/*
 * Observable pair of country names, short and long, whose setters raise a change notification
 * through the base class only when the stored value actually differs. The name constants keep the
 * notification strings in one place next to the properties they name.
 */
using Ixtelin.WPF.Library;
namespace Ixtelin.Evnelia.Model.Settings
{
    public class Country : ObservableObject
    {
        #region Public Variable

        /// <summary>
        /// The <see cref="LongName" /> property's name.
        /// </summary>
        public const string LongNamePropertyName = "LongName";

        /// <summary>
        /// The <see cref="ShortName" /> property's name.
        /// </summary>
        public const string ShortNamePropertyName = "ShortName";

        /// <summary>
        /// Both fields start as empty strings, so a new instance reports empty names rather than
        /// null.
        /// </summary>
        private string _longName = string.Empty;
        private string _shortName = string.Empty;

        public string LongName
        {
            get
            {
                return _longName;
            }

            set
            {
                // The string comparison is by value, so assigning an equal string raises nothing.
                if (_longName != value)
                {
                    _longName = value;
                    RaisePropertyChanged(LongNamePropertyName);
                }
            }
        }

        public string ShortName
        {
            get
            {
                return _shortName;
            }

            set
            {
                if (_shortName != value)
                {
                    _shortName = value;
                    RaisePropertyChanged(ShortNamePropertyName);
                }
            }
        }

        #endregion

        #region Constructor
        public Country()
        {

        }
        /// <summary>
        /// Goes through the setters, ShortName first, so each non-empty argument raises its own
        /// notification and empty arguments raise none.
        /// </summary>
        public Country(string shortName, string longName)
        {
            ShortName=shortName;
            LongName = longName;
        }

        #endregion Constructor
    }
}
