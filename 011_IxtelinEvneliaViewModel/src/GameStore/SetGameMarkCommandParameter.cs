/*
 * Bundles two flags, IsNotLike and IsOwned, into one command parameter object; the constructor
 * sets both, and both stay writable afterwards.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class SetGameMarkCommandParameter
    {
        private bool _isNotLike; 
        private bool _isOwned;

        public SetGameMarkCommandParameter(bool isNotLike, bool isOwned)
        {
            this._isNotLike = isNotLike;
            this._isOwned = isOwned;
        }

        public bool IsNotLike
        {
            get { return _isNotLike; }
            set { _isNotLike = value; }
        }

        public bool IsOwned
        {
            get { return _isOwned; }
            set { _isOwned = value; }
        }
    }
}
