/*
 * Carries a navigation target and whether the move goes back; IsBack starts false, so a new
 * request navigates forward.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class GameStoreNavigationRequest
    {

        private object _target;

        public object Target { get { return _target; } set { _target = value; } }

        private bool _isBack = false;

        public bool IsBack
        {
            get { return _isBack; }
            set { _isBack = value; }
        }

        public GameStoreNavigationRequest()
        {
        }
    }
}
