// Stand-in: the licence server (Ixtelin.License's IxtelinLicenseClient talks to it). It ALWAYS refuses:
// every verify or activate request gets the refusal the server sends for a refused key (HTTP 200, a result code and
// no licence data); no key is ever accepted.
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;

namespace Ixtelin.Stubs.Servers
{
    public class LicenseArea : IStubArea
    {
        /// <summary>Result code sent back: "user has not activated a licence" for a check, "not the right key" for a register.</summary>
        public const int NotActivated = 2;
        public const int KeyError = -51;

        private readonly List<string> requests = new List<string>();

        /// <summary>Paths of the requests that were refused, in order.</summary>
        public IList<string> Requests { get { lock (requests) return requests.ToArray(); } }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string path = context.Request.Url.AbsolutePath.ToLowerInvariant();
            if (!path.StartsWith("/license/"))
                return false;
            StubServer.ReadBody(context);
            lock (requests) requests.Add(path);
            int resultCode = path.Contains("register") || path.Contains("activ") ? KeyError : NotActivated;
            string body = JsonConvert.SerializeObject(new
            {
                errorNumber = 0,
                resultCode = resultCode,
                errorCode = "LICENSE_REFUSED",
                message = "The licence server stand-in refuses every request."
            });
            StubServer.Write(context, 200, "application/json", body);
            return true;
        }
    }
}
