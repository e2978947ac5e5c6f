/*
 * Declares one callback for a view to show an error by text key.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    public interface IReplyReviewView
    {
        void ShowError(string textKey);
    }
}
