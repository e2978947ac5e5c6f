/*
 * Language codes as member names, with en (0) first and the default.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum LanguageType
    {
        en,
        zh_CN,
        zh_TW,
        fr,
        de,
        ko,
        ja,
        ru,
        es,
        pt_BR
    }
}
