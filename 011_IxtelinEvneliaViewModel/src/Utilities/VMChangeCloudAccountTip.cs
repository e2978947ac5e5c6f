/*
 * Dialog view model that adds no members or behavior to its base class.
 */
using Ixtelin.Evnelia.ViewModel.Commons;

namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    public class VMChangeCloudAccountTip : VMDialogWindow
    {
        public VMChangeCloudAccountTip()
        {
        }
    }
}
