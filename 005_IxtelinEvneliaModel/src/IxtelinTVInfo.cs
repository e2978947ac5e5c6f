/*
 * Holds a stream key and an RTMP address for live-stream output.
 */
namespace Ixtelin.Evnelia.Model
{
    public class IxtelinTVInfo
    {
        public string Key { get; set; }

        public string RtmpUrl { get; set; }
    }
}
