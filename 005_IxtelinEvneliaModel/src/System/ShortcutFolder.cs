/*
 * Shell folders to target, with None last (4); MyComputer is the default.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum ShortcutFolder
    {
        MyComputer,
        MyDocuments,
        Desktop,
        UserProfile,
        None
    }
}
