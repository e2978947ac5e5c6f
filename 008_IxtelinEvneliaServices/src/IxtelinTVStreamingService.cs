/*
 * Obtains an access token and uses it to ask the TV streaming backend to create a stream, turning
 * the reply into a stream key and an RTMP push address. FoundStreaming builds an IxtelinTVService
 * from the token plus the server and client id settings. On an Unauthorized reply it forces a
 * fresh token and retries once. Every failure path ends in null, so callers only need a null
 * check.
 */
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.AccountSystem;
using IxtelinTVSupport;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services
{
    public class IxtelinTVStreamingService : IIxtelinStreamingService
    {
        /// <summary>
        /// Counts as logged in when a non-empty token can be obtained; nothing else is contacted.
        /// </summary>
        public async Task<bool> Login()
        {
            string token = await Auth2Service.Instance.GetToken();
            return !string.IsNullOrEmpty(token);
        }

        public async Task<IxtelinTVInfo> FoundStreaming(string title, string tag, string description)
        {
            string token = await Auth2Service.Instance.GetToken();
            if (!string.IsNullOrEmpty(token))
            {
                string url = Properties.Settings.Default.IxtelinTVServer;
                string clientId = Properties.Settings.Default.IxtelinTVClientId;
                ITVService service = new IxtelinTVService(token, url, clientId);
                var streamInfoR = await service.CreateStream(title, tag, description);
                // OK and Created both count as success; a success with null Data falls through to
                // return null without logging.
                if (streamInfoR.Result == HttpStatusCode.OK || streamInfoR.Result == HttpStatusCode.Created)
                {
                    if (streamInfoR.Data != null)
                        return GetInfo(streamInfoR.Data);
                }
                else if (streamInfoR.Result == HttpStatusCode.Unauthorized)
                {
                    // Only this branch retries, and only once: a second failure goes to the log
                    // below.
                    string newToken = await Auth2Service.Instance.ForceGetToken();
                    if (!string.IsNullOrEmpty(newToken))
                    {
                        service = new IxtelinTVService(newToken, url, clientId);
                        var streamInfoRSecond = await service.CreateStream(title, tag, description);
                        if (streamInfoRSecond.Result == HttpStatusCode.OK || streamInfoRSecond.Result == HttpStatusCode.Created)
                        {
                            if (streamInfoRSecond.Data != null)
                                return GetInfo(streamInfoRSecond.Data);
                        }
                        else
                        {
                            Log("Unauthorized-retry error:" + streamInfoRSecond.StatusCode + streamInfoRSecond.StatusMsg);
                        }
                    }
                    else
                    {
                        Log("Unauthorized-retry:authorized error ");
                    }
                }
                else
                {
                    Log(" streaming error:" + streamInfoR.StatusCode + streamInfoR.StatusMsg);
                }
            }
            return null;
        }
        private void Log(string content)
        {
            UtilityHelper.PrintLog("[IxtelinTVStreamingService]" + content);
        }
        private IxtelinTVInfo GetInfo(IxtelinTVSupport.StreamInfo info)
        {
            return new IxtelinTVInfo
            {
                Key = info.streaming_id,
                RtmpUrl = string.Format("rtmp://{0}/src", info.endpoint)
            };
        }
    }
}
