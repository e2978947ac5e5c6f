/*
 * Boostable item adding an integer ID to the BoostObject fields; as in its base, the setter raises
 * a change only when the value differs.
 */
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.Core
{
    public class BoostOther : BoostObject
    {
        #region Data Model Property
        public const string IDPropertyName = "ID";
        private int _id;
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged(IDPropertyName);
                }
            }
        }

        #endregion
    }
}
