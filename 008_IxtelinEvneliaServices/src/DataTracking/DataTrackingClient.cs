/*
 * Sends tracking records to an Amazon Kinesis stream. The user id serves as both the partition key
 * and the STS session name. PutRecordAsync wraps the caller's data in a DataTrackingRecord with a
 * timestamp, time zone and device fingerprint, then serializes it to JSON for
 * PutRecordStringAsync. That method gets temporary credentials from GetCredentialsAsync, which
 * trades an anonymous Cognito identity for an OpenID token and then for STS role credentials,
 * cached per instance. ClientConfig picks the endpoint for every AWS client built here.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentity.Model;
using Amazon.Kinesis;
using Amazon.Kinesis.Model;
using Amazon.Runtime;
using Amazon.SecurityToken;
using Amazon.SecurityToken.Model;
using Ixtelin.Evnelia.Model.DataTracking;
using Ixtelin.Evnelia.Model.System;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Credentials = Amazon.SecurityToken.Model.Credentials;

namespace Ixtelin.Evnelia.Services.DataTracking
{
    public class DataTrackingClient
    {
        private const string IdentityPoolID = "<IDENTITY_POOL_ID>";
        private const string RoleArn = "<ROLE_ARN>";
        private const string StreamName = "cortex-production";

        private Credentials _credCache;
        private string _uuid;

        public DataTrackingClient(string uuid)
        {
            _uuid = uuid;
        }

        public string UUID
        {
            get { return _uuid; }
        }

        public async Task PutRecordAsync(object data)
        {
            string uuid = _uuid;

            if (data == null)
            {
                throw new ArgumentNullException(@"data");
            }

            // These two checks sit outside the try, so they are the only failures a caller sees;
            // everything after them is logged and swallowed.
            if (string.IsNullOrEmpty(uuid))
            {
                throw new Exception(@"uuid can not be null.");
            }

            string recordString = null;
            try
            {
                // Unix epoch; the timestamp is whole UTC seconds since it, truncated to int.
                DateTime dateTime = new DateTime(1970, 1, 1);

                string fingerprint = string.Empty;
                // A missing fingerprint does not stop the record; it is sent with an empty string
                // instead.
                try
                {
                    fingerprint = MachineIDHelper.GetDeviceFingerPrint();
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format(@"[DataTrackingClient] PutRecordAsync get device fingerprint failed.\r\n{0}", ex));
                }

                DataTrackingRecord record = new DataTrackingRecord()
                {
                    UUID = uuid,
                    Timestamp = (int)(DateTime.UtcNow - dateTime).TotalSeconds,
                    TimeZone = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours.ToString(),
                    DeviceFingerprint = fingerprint,
                    Data = data
                };

                recordString = await Task.Run<string>(() =>
                {
                    return Newtonsoft.Json.JsonConvert.SerializeObject(record);
                });

                await PutRecordStringAsync(recordString);
            }
            catch (Exception ex)
            {
                // recordString is still null here if serialization failed, so the log then shows
                // an empty record.
                UtilityHelper.PrintLog(string.Format(@"[DataTrackingClient] [PutRecordAsync] failed, record: {0}, error: {1}", recordString, ex), null, false);
            }
        }

        private async Task PutRecordStringAsync(string record)
        {
            string streamName = StreamName;
            string uuid = _uuid;

            if (string.IsNullOrEmpty(uuid))
            {
                throw new InvalidOperationException(@"UUID can not be empty.");
            }

            if (string.IsNullOrEmpty(record))
            {
                throw new ArgumentNullException(@"record");
            }

            Credentials cred = await GetCredentialsAsync();

            using (MemoryStream dataStream = new MemoryStream(Encoding.UTF8.GetBytes(record)))
            {
                // A new Kinesis client is built for each record and disposed after the call.
                using (AmazonKinesisClient kinesisClient = new AmazonKinesisClient(cred, ClientConfig<AmazonKinesisConfig>()))
                {
                    PutRecordRequest recordReq = new PutRecordRequest()
                    {
                        Data = dataStream,
                        PartitionKey = uuid,
                        StreamName = streamName
                    };
                    PutRecordResponse recordResp = await kinesisClient.PutRecordAsync(recordReq);

                    // Any status other than 200 is raised as DataTrackingRequestException, which
                    // PutRecordAsync then logs.
                    if (recordResp.HttpStatusCode != HttpStatusCode.OK)
                    {
                        throw new DataTrackingRequestException(recordResp.HttpStatusCode);
                    }
                }
            }
        }

        /// <summary>
        /// A service URL from settings overrides the region; with none set, the client goes to
        /// us-east-1. The same rule serves the Kinesis, Cognito and STS clients.
        /// </summary>
        private static T ClientConfig<T>() where T : ClientConfig, new()
        {
            T config = new T();
            string serviceURL = Ixtelin.Evnelia.Services.Properties.Settings.Default.DataTrackingServiceURL;
            if (string.IsNullOrEmpty(serviceURL))
            {
                config.RegionEndpoint = RegionEndpoint.USEast1;
            }
            else
            {
                config.ServiceURL = serviceURL;
            }
            return config;
        }

        private async Task<Credentials> GetCredentialsAsync()
        {
            Credentials cred = _credCache;

            if (cred != null)
            {
                // Cached credentials are reused only while more than one minute remains;
                // credentials expiring at 10:00:30 are used until 09:59:30.
                if (cred.Expiration > DateTime.Now.AddMinutes(1))
                {
                    return cred;
                }
            }

            string uuid = _uuid;

            if (string.IsNullOrEmpty(uuid))
            {
                throw new InvalidOperationException(@"UUID can not be empty.");
            }

            // No account keys are involved: the Cognito and STS calls are made without signing
            // credentials.
            AnonymousAWSCredentials anonymousCred = new AnonymousAWSCredentials();

            GetOpenIdTokenResponse tokenResp;
            using (AmazonCognitoIdentityClient cognitoClient = new AmazonCognitoIdentityClient(anonymousCred, ClientConfig<AmazonCognitoIdentityConfig>()))
            {
                // The identity pool issues an identity id, which is then exchanged for an OpenID
                // token that serves as the web identity for STS below.
                GetIdRequest idReq = new GetIdRequest();
                idReq.IdentityPoolId = IdentityPoolID;
                GetIdResponse idResp = await cognitoClient.GetIdAsync(idReq);
                if (idResp.HttpStatusCode != HttpStatusCode.OK)
                {
                    throw new DataTrackingRequestException(idResp.HttpStatusCode);
                }

                GetOpenIdTokenRequest tokenReq = new GetOpenIdTokenRequest();
                tokenReq.IdentityId = idResp.IdentityId;
                tokenResp = await cognitoClient.GetOpenIdTokenAsync(tokenReq);
                if (tokenResp.HttpStatusCode != HttpStatusCode.OK)
                {
                    throw new DataTrackingRequestException(tokenResp.HttpStatusCode);
                }
            }

            AssumeRoleWithWebIdentityResponse stsResp;
            using (AmazonSecurityTokenServiceClient stsClient = new AmazonSecurityTokenServiceClient(anonymousCred, ClientConfig<AmazonSecurityTokenServiceConfig>()))
            {
                AssumeRoleWithWebIdentityRequest stsReq = new AssumeRoleWithWebIdentityRequest();
                stsReq.RoleArn = RoleArn;
                // The user id names the role session.
                stsReq.RoleSessionName = uuid;
                stsReq.WebIdentityToken = tokenResp.Token;
                stsResp = await stsClient.AssumeRoleWithWebIdentityAsync(stsReq);
                if (stsResp.HttpStatusCode != HttpStatusCode.OK)
                {
                    throw new DataTrackingRequestException(stsResp.HttpStatusCode);
                }
            }

            // Stored for reuse by later calls on this instance only; each DataTrackingClient keeps
            // its own cache.
            _credCache = stsResp.Credentials;
            return stsResp.Credentials;
        }
    }
}
