/*
 * Item kinds and sharing levels, both numbered from zero in declared order, so reordering members
 * changes their numeric values.
 */
namespace Ixtelin.CloudDrive.OneDrive.Models
{
    public enum MetadataTypes
    {
        // http://msdn.microsoft.com/library/685d62da-0948-4d02-b67f-51b299b1ff56#bkmk_types
        folder,
        file,
        notebook,
        album,
        audio,
        photo,
        video
    }

    public enum SharedWithAccesses
    {
        None,
        JustMe,
        PeopleISelected,
        Everyone,
        Friends,
        MyFriendsAndTheirFriends,
        PeopleWithALink
    }
}
