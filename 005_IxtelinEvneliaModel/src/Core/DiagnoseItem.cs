
/*
 * Four settable strings: an ID, a language code, a value and a parent ID.
 */
namespace Ixtelin.Evnelia.Model.Core
{
    public class DiagnoseItem
    {
        public string ID { get; set; }
        public string LangCode { get; set; }
        public string Value { get; set; }
        public string ParentID { get; set; }
    }
}
