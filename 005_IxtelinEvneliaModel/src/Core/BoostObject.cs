/*
 * Observable base for boostable items holding a name, a description and a NeedBoost flag. Each
 * setter compares with the stored value and calls RaisePropertyChanged only on a real change,
 * passing the matching public name constant so listeners can use the same string.
 */
using Ixtelin.WPF.Library;
namespace Ixtelin.Evnelia.Model.Core
{
    public class BoostObject : ObservableObject
    {
        #region Data Model Property

        public const string NamePropertyName = "Name";
        /// <summary>
        /// Starts as an empty string, so Name is not null unless a caller assigns null.
        /// </summary>
        private string _name = string.Empty;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // String != compares content, so assigning an equal string raises no notification.
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(NamePropertyName);
                }
            }
        }

        public const string DescriptionPropertyName = "Description";
        private string _description = string.Empty;
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(DescriptionPropertyName);
                }
            }
        }

        public const string NeedBoostPropertyName = "NeedBoost";
        private bool _needBoost;
        public bool NeedBoost
        {
            get
            {
                return _needBoost;
            }
            set
            {
                if (_needBoost != value)
                {
                    _needBoost = value;
                    RaisePropertyChanged(NeedBoostPropertyName);
                }
            }
        }

        #endregion
    }
}
