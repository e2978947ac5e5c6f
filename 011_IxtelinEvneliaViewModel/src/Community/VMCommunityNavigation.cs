/*
 * GetNewPage picks the video capture view model for Videocapture and the screenshot view model for
 * any other value. It links the chosen page back to this navigation as its parent, records the
 * requested page in CurrentPage, and returns the view model now active.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.WPF.Library.MVVM;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// The community section (CommunityNavigationView): its pages are the screenshots and the video captures.
    /// </summary>
    public class VMCommunityNavigation : BaseNavigationViewModel
    {
        public IBaseViewModel GetNewPage(CommunityNavigationType param)
        {
            switch (param)
            {
                case CommunityNavigationType.Videocapture:
                    ActiveVM = ViewModelLocator.VideoCaptureVM;
                    break;
                default:
                    ActiveVM = ViewModelLocator.ScreenshotVM;
                    break;
            }

            ActiveVM.ParentVM = this;
            CurrentPage = param;
            return ActiveVM;
        }
    }
}
