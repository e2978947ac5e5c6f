using RestSharp.Deserializers;

namespace Ixtelin.GameStore.Models
{
    public enum CommentTypes
    {
        Review = 0,
        Comment = 1,
    }

    public enum CommentUsefulMarks
    {
        Unmark = 0,
        Useful = 1,
        Unuseful = 2,
    }
}
