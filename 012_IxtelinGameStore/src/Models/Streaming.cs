/*
 * Names the start and end actions and the service kinds used for streaming data.
 */
namespace Ixtelin.GameStore.Models
{
    public enum StreamingActions
    {
        Start = 0,
        End = 1,
    }

    public enum StreamingServiceTypes
    { 
        Youtube = 0,
        Azubu = 1,
        Twitch = 2,
    }
}
