/*
 * A MediaFileInfo subtype whose only member is a constructor calling the base constructor.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.Community
{
    public class ImageFileInfo : MediaFileInfo
    {
        public ImageFileInfo() : base()
        {
        }
    }
}
