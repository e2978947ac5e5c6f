/*
 * One tweak entry, where ValueType and HasBeenTweaked are integers and every other value is kept
 * as text.
 */
namespace Ixtelin.Evnelia.ImportLibrary
{
    public class Tweak
    {
        public string Code { get; set; }
        public string Describe { get; set; }
        public int ValueType { get; set; }
        public string ValueName { get; set; }
        public string ValueDefault { get; set; }
        public string ValueNew { get; set; }
        public string ValueRecom { get; set; }
        public int HasBeenTweaked { get; set; }
    }
}
