/*
 * Extends the dialog window view model with a read-write property holding a game save cloud kind.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using Model.Utilities;
    using Ixtelin.Evnelia.ViewModel.Commons;
    public class VMUnlinkCloundAccountTip : VMDialogWindow
    {
        public GameSaveCloudKind CurrentCloudType
        {
            get; set;
        }
    }
}
