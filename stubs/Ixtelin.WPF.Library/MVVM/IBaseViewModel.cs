// Stand-in for Ixtelin.WPF.Library's IBaseViewModel: what navigation hosts know of a page's view model.
namespace Ixtelin.WPF.Library.MVVM
{
    public interface IBaseViewModel
    {
        IBaseViewModel ParentVM { get; set; }
    }
}
