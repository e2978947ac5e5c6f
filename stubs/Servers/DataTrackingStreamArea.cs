// Stand-in: the cloud record stream that DataTrackingClient's heartbeat goes to (through the cloud SDK pointed here by the
// DataTrackingServiceURL setting). The SDK calls three services at the same address, told apart by their request:
//   X-Amz-Target AWSCognitoIdentityService.GetId          {IdentityPoolId}              -> {IdentityId}
//   X-Amz-Target AWSCognitoIdentityService.GetOpenIdToken {IdentityId}                  -> {IdentityId, Token} | 400 unknown id
//   form Action=AssumeRoleWithWebIdentity at /            RoleArn, RoleSessionName, WebIdentityToken -> XML credentials | 403 unknown token
//   X-Amz-Target Kinesis_20131202.PutRecord               {StreamName, PartitionKey, Data(base64)}, signed with those credentials
//                                                                                       -> {ShardId, SequenceNumber} | 403 unknown key
// Records received are kept in memory, in order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers
{
    /// <summary>
    /// Imitates the Cognito, STS and Kinesis calls in memory, all under the records lock. GetId
    /// makes an identity, GetOpenIdToken turns a known identity into a token,
    /// AssumeRoleWithWebIdentity turns a known token into an access key, and PutRecord accepts only
    /// a known key.
    /// </summary>
    public class DataTrackingStreamArea : IStubArea
    {
        public class Record
        {
            public string StreamName;
            public string PartitionKey;
            public string Data;
        }

        private readonly HashSet<string> identities = new HashSet<string>();
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly HashSet<string> accessKeys = new HashSet<string>();
        private readonly List<Record> records = new List<Record>();

        /// <summary>The records put on any stream, in order.</summary>
        public IList<Record> Records { get { lock (records) return records.ToList(); } }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            HttpListenerRequest request = context.Request;
            string target = request.Headers["X-Amz-Target"] ?? string.Empty;
            bool form = request.HttpMethod == "POST" && request.Url.PathAndQuery == "/"
                && (request.ContentType ?? string.Empty).StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase);
            if (!target.StartsWith("AWSCognitoIdentityService.") && !target.StartsWith("Kinesis_20131202.") && !form)
                return false;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            lock (records)
            {
                if (form) AssumeRole(context, HttpUtility.ParseQueryString(body));
                else if (target.EndsWith(".GetId")) Json(context, 200, new JObject { ["IdentityId"] = NewIdentity(JObject.Parse(body)) });
                else if (target.EndsWith(".GetOpenIdToken")) OpenIdToken(context, JObject.Parse(body));
                else if (target.EndsWith(".PutRecord")) PutRecord(context, JObject.Parse(body));
                else Json(context, 400, new JObject { ["__type"] = "UnknownOperationException" });
            }
            return true;
        }

        private string NewIdentity(JObject body)
        {
            // The us-east-1 prefix is fixed and IdentityPoolId is ignored, whereas Cognito
            // prefixes an identity with its pool's own region.
            string identity = "us-east-1:" + Guid.NewGuid();
            identities.Add(identity);
            return identity;
        }

        private void OpenIdToken(HttpListenerContext context, JObject body)
        {
            string identity = (string)body["IdentityId"];
            if (identity == null || !identities.Contains(identity))
            {
                Json(context, 400, new JObject { ["__type"] = "ResourceNotFoundException" });
                return;
            }
            // The token here is a plain hex string; Cognito issues a signed JWT.
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            Json(context, 200, new JObject { ["IdentityId"] = identity, ["Token"] = token });
        }

        private void AssumeRole(HttpListenerContext context, System.Collections.Specialized.NameValueCollection form)
        {
            if (form["Action"] != "AssumeRoleWithWebIdentity" || !tokens.Contains(form["WebIdentityToken"] ?? string.Empty))
            {
                StubServer.Write(context, 403, "text/xml", "<ErrorResponse><Error><Type>Sender</Type><Code>AccessDenied</Code></Error></ErrorResponse>");
                return;
            }
            string key = "ASIA" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
            accessKeys.Add(key);
            // SubjectFromWebIdentityToken carries RoleSessionName here, while STS puts the web
            // token's subject there; RoleArn is not checked at all.
            string xml = "<AssumeRoleWithWebIdentityResponse xmlns=\"https://sts.amazonaws.com/doc/2011-06-15/\"><AssumeRoleWithWebIdentityResult>"
                + "<Credentials><AccessKeyId>" + key + "</AccessKeyId><SecretAccessKey>" + Guid.NewGuid().ToString("N") + "</SecretAccessKey>"
                + "<SessionToken>" + Guid.NewGuid().ToString("N") + "</SessionToken><Expiration>" + DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ")
                + "</Expiration></Credentials><SubjectFromWebIdentityToken>" + SecurityElement(form["RoleSessionName"]) + "</SubjectFromWebIdentityToken>"
                + "</AssumeRoleWithWebIdentityResult><ResponseMetadata><RequestId>" + Guid.NewGuid() + "</RequestId></ResponseMetadata></AssumeRoleWithWebIdentityResponse>";
            StubServer.Write(context, 200, "text/xml", xml);
        }

        private void PutRecord(HttpListenerContext context, JObject body)
        {
            // Only the access key id in Authorization is looked up. Kinesis also verifies the
            // SigV4 signature and rejects an unknown StreamName, but this stub accepts any
            // signature and any stream.
            Match key = Regex.Match(context.Request.Headers["Authorization"] ?? string.Empty, @"Credential=([^/]+)/");
            if (!key.Success || !accessKeys.Contains(key.Groups[1].Value))
            {
                Json(context, 403, new JObject { ["__type"] = "UnrecognizedClientException" });
                return;
            }
            records.Add(new Record
            {
                StreamName = (string)body["StreamName"],
                PartitionKey = (string)body["PartitionKey"],
                Data = Encoding.UTF8.GetString(Convert.FromBase64String((string)body["Data"] ?? string.Empty))
            });
            // ShardId is fixed and SequenceNumber is just the running record count, not a Kinesis
            // sequence number.
            Json(context, 200, new JObject { ["ShardId"] = "shardId-000000000000", ["SequenceNumber"] = records.Count.ToString() });
        }

        private static string SecurityElement(string text)
        {
            return global::System.Security.SecurityElement.Escape(text ?? string.Empty);
        }

        private static void Json(HttpListenerContext context, int status, JObject body)
        {
            StubServer.Write(context, status, "application/x-amz-json-1.1", body.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
