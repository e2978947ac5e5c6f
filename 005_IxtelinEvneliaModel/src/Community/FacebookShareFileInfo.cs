/*
 * Adds nothing to ShareFileInfoBase; its constructor only chains to the base constructor.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.Community
{
    public class FacebookShareFileInfo : ShareFileInfoBase
    {
        public FacebookShareFileInfo()
            :base()
        { 
        }

    }
}
