// Stand-in: the sweepstake host that SweepstakeService calls.
//   GET /?ACT=34&action=kel_sweepstake&uuid=<id>   body -1 (no sweepstake on), 0 (not enrolled) or 1 (enrolled)
//   GET /game-booster-sweepstake/?uuid=&step1=&step2=   the enrol page: with both steps done it offers to enter
//       (a link to .../enroll?uuid=), else it asks for them through window.external.navigate_to_savegames()
//   GET /game-booster-sweepstake/enroll?uuid=<id>   enters the user
using System;
using System.Collections.Generic;
using System.Net;

namespace Ixtelin.Stubs.Servers
{
    public class SweepstakeArea : IStubArea
    {
        private readonly HashSet<string> enrolled = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>False: no sweepstake runs, every state is -1.</summary>
        public bool IsOn { get; set; } = true;

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            var query = context.Request.QueryString;
            string uuid = query["uuid"] ?? "";
            if (path == "" && query["action"] == "kel_sweepstake")
            {
                int state;
                lock (enrolled) state = !IsOn ? -1 : enrolled.Contains(uuid) ? 1 : 0;
                StubServer.Write(context, 200, "text/plain", state.ToString());
                return true;
            }
            if (path.Equals("/game-booster-sweepstake/enroll", StringComparison.OrdinalIgnoreCase))
            {
                if (!IsOn || uuid.Length == 0)
                {
                    StubServer.Write(context, 400, "text/html", "<html><body>No sweepstake to enter.</body></html>");
                    return true;
                }
                lock (enrolled) enrolled.Add(uuid);
                StubServer.Write(context, 200, "text/html", "<html><body>You are entered.</body></html>");
                return true;
            }
            if (path.Equals("/game-booster-sweepstake", StringComparison.OrdinalIgnoreCase))
            {
                bool ready = query["step1"] == "1" && query["step2"] == "1";
                string body = ready
                    ? "<a href=\"enroll?uuid=" + WebUtility.UrlEncode(uuid) + "\">Enter the sweepstake</a>"
                    : "<p>Link a cloud drive and back up one game first.</p><button onclick=\"window.external.navigate_to_savegames()\">Save games</button>";
                StubServer.Write(context, 200, "text/html", "<html><body>" + body + "</body></html>");
                return true;
            }
            return false;
        }
    }
}
