// Stand-in: the maker's streaming server that IxtelinTVSupport's IxtelinTVService asks for a new stream.
// A stream is created for a bearer token that the sign-in stand-in (SignInArea) knows; the answer names the
// stream id and the ingest endpoint (this server's host).
//   POST tv/streams {title, tag, description} + Bearer + client_id   201 {streaming_id, endpoint} | 401 | 400
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers
{
    public class StreamingArea : IStubArea
    {
        private readonly List<JObject> streams = new List<JObject>();

        public IList<JObject> Streams { get { lock (streams) return streams.ToList(); } }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            if (!context.Request.Url.AbsolutePath.TrimEnd('/').Equals("/tv/streams", StringComparison.OrdinalIgnoreCase))
                return false;
            string body = StubServer.ReadBody(context);
            string header = context.Request.Headers["Authorization"] ?? "";
            string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
            if (context.Request.HttpMethod != "POST")
            {
                StubServer.Write(context, 405, "application/json", "{\"message\":\"POST only\"}");
                return true;
            }
            if (!server.Area<SignInArea>().IsValidToken(token))
            {
                StubServer.Write(context, 401, "application/json", "{\"message\":\"token not valid\"}");
                return true;
            }
            JObject request;
            try { request = JObject.Parse(body); }
            catch (JsonException) { request = null; }
            if (request == null || string.IsNullOrWhiteSpace((string)request["title"]) || string.IsNullOrEmpty(context.Request.Headers["client_id"]))
            {
                StubServer.Write(context, 400, "application/json", "{\"message\":\"title and client_id are needed\"}");
                return true;
            }
            var stream = new JObject
            {
                ["streaming_id"] = Guid.NewGuid().ToString("N"),
                ["endpoint"] = context.Request.Url.Host + ":1935",
                ["title"] = request["title"],
                ["tag"] = request["tag"],
                ["description"] = request["description"]
            };
            lock (streams) streams.Add(stream);
            StubServer.Write(context, 201, "application/json", stream.ToString(Formatting.None));
            return true;
        }
    }
}
