/*
 * Empty view model, inheriting everything from SlideBaseViewModel; VMPreview shows it modally.
 */
namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class VMPreviewOverlay : SlideBaseViewModel
    {
    }
}
