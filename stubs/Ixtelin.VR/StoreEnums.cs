// Stand-in for the maker's VR store client library (Ixtelin.VR): the enums of the store's queries, regions and reviews.
namespace Ixtelin.VR
{
    public enum ProductGroups
    {
        None,
        EditorPicks,
        NewAndNoteworthy,
        Popular,
        Upcoming
    }

    public enum ProductOrders
    {
        SalesWeek,
        ReleaseDate,
        Name,
        Rating
    }

    public enum ProductPlatforms
    {
        PC,
        Windows
    }

    public enum ProductGenres
    {
        None,
        Action,
        Adventure,
        Simulation,
        Sports
    }

    public enum RegionStatuses
    {
        Normal,
        Disable
    }

    public enum ReportStatuses
    {
        None,
        Spam
    }

    public enum ApprovalStatuses
    {
        None,
        Approve,
        Disapprove
    }
}
