using Ixtelin.WPF.Library.MVVM;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// A page that slides in and out of its navigation host. The host compares the pages' Index to slide forwards or
    /// backwards (GameStoreNavigationView), and leaves out the slide between pages of the same Index.
    /// </summary>
    public class SlideBaseViewModel : BaseViewModel
    {
    }
}
