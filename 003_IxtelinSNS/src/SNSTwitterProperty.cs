/*
 * Stores one account's Twitter access token and token secret in a single file under the common
 * application-data folder, beside the Facebook token. Save writes a PropertyData record. Get reads
 * it back and returns it when the account matches; otherwise it returns an empty record. Twitter
 * tokens do not expire, so no time is kept.
 */
using System;


namespace Ixtelin.SNS
{
    public class SNSTwitterProperty
    {
        public static string TwitterTokenPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Ixtelin\\IxtelinCortex\\Twitter.xml";
        /// <summary>
        /// Guards every read and write of TwitterTokenPath.
        /// </summary>
        private static object _lock = new object();

        public static void Save(string strAccount, string strAccessToken, string strAccessTokenSecret)
        {
            // An empty account writes nothing and leaves any stored record untouched.
            if (String.IsNullOrEmpty(strAccount))
                return;

            try
            {
                PropertyData data = new PropertyData(strAccount, strAccessToken ?? string.Empty, strAccessTokenSecret ?? string.Empty);
                string strEncryContent = UtilityHelper.Serialize(data);

                lock (_lock)
                {
                    XmlHelper.Serialize(TwitterTokenPath, strEncryContent);
                }
            }
            catch
            {
            }
        }

        public static PropertyData Get(string strAccount)
        {
            PropertyData data = new PropertyData(string.Empty, string.Empty, string.Empty);
            if (String.IsNullOrEmpty(strAccount))
                return data;

            try
            {
                string strEncryContent;
                lock (_lock)
                {
                    strEncryContent = XmlHelper.DeserializeFromFile<string>(TwitterTokenPath);
                }
                PropertyData saved = UtilityHelper.Deserialize<PropertyData>(strEncryContent);
                // A missing or unreadable file, or another account's record, gives the empty record.
                if (saved.Account == strAccount)
                    data = new PropertyData(saved.Account, saved.AccessToken ?? string.Empty, saved.AccessTokenSecret ?? string.Empty);
            }
            catch
            {
            }

            return data;
        }

        /// <summary>
        /// Empty strings for both tokens mean there is no session; Get returns such an instance
        /// instead of null.
        /// </summary>
        public struct PropertyData
        {
            public string Account;
            public string AccessToken;
            public string AccessTokenSecret;

            public PropertyData(string strAcc, string strToken, string strTokenSecret)
            {
                Account = strAcc;
                AccessToken = strToken;
                AccessTokenSecret = strTokenSecret;
            }
        }
    }
}
