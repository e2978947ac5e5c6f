using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.Community
{
    /// <summary>
    /// Describes twitter share file info.
    /// </summary>
    public class TwitterShareFileInfo : ShareFileInfoBase
    { 
    }
}
