/*
 * Declares the share targets; Facebook is 0, the default for any unassigned value.
 */
namespace Ixtelin.Evnelia.Model.Community
{
    public enum SNSType
    {
        Facebook,
        Twitter
    }
}
