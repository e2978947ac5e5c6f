/*
 * Boostable item extended with an IsThirdService flag, which starts false and raises a property
 * change under IsThirdService only when its value actually changes.
 */
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.Core
{
    public class BoostService : BoostObject
    {

        #region Data Model Property
        public const string IsThirdServicePropertyName = "IsThirdService";

        private bool _isThirdService;
        public bool IsThirdService
        {
            get
            {
                return _isThirdService;
            }
            set
            {
                if (_isThirdService != value)
                {
                    _isThirdService = value;
                    RaisePropertyChanged(IsThirdServicePropertyName);
                }
            }
        }

        #endregion
    }
}
