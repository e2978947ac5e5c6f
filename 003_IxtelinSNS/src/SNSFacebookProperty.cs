/*
 * Stores one account's access token, with the time it was saved, in a single file under the common
 * application-data folder that all callers share. Save writes a PropertyData record. Get reads the
 * record back and returns it only when the account matches and the record is under 120 minutes
 * old; otherwise it overwrites the file with an empty record. ClearSession writes that empty
 * record directly.
 */
using System;


namespace Ixtelin.SNS
{
    public class SNSFacebookProperty
    {
        public static string FacebookTokenPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Ixtelin\\IxtelinCortex\\Facebook.xml";
        /// <summary>
        /// Guards every read and write of FacebookTokenPath, so file accesses from different calls
        /// in this process never interleave.
        /// </summary>
        private static object _lock = new object();

        public static void Save(string strAccount, string strAccessToken)
        {
            // An empty account writes nothing and leaves any stored record untouched.
            if (String.IsNullOrEmpty(strAccount))
                return;

            try
            {
                // Stamps DateTime.Now as the start of the two-hour window that Get checks.
                PropertyData data = new PropertyData(DateTime.Now, strAccount, strAccessToken);
                string strEncryContent = UtilityHelper.Serialize(data);

                lock (_lock)
                {
                    XmlHelper.Serialize(FacebookTokenPath, strEncryContent);
                }
            }
            catch
            {
            }
        }
        public static PropertyData Get(string strAccount)
        {
            if (String.IsNullOrEmpty(strAccount))
                return new PropertyData(default(DateTime), string.Empty, string.Empty);

            string strEncryContent = string.Empty;
            try
            {
                lock (_lock)
                {
                    strEncryContent = XmlHelper.DeserializeFromFile<string>(FacebookTokenPath);
                }
            }
            catch
            {
            }

            // Starts from an empty record, so a missing or unreadable file falls through to the
            // reset below.
            PropertyData data = new PropertyData(default(DateTime), string.Empty, string.Empty);
            try
            {
                data = UtilityHelper.Deserialize<PropertyData>(strEncryContent);
            }
            catch
            {
            }

            if (data.strAccount == strAccount)
            {
                // Example: a record saved at 10:00 and read at 11:59 is 119 minutes old and is
                // returned; read at 12:00 it is 120 minutes old and the file is reset.
                if ((DateTime.Now - data.StartTime).TotalMinutes < 120)
                {
                    return data;
                }
            }

            // If the account does not match or the record has expired, the file is overwritten
            // with an empty record. Unlike in Save and ClearSession, this write is not inside a
            // try, so a failing write reaches the caller.
            PropertyData data_ = new PropertyData(default(DateTime), string.Empty, string.Empty);
            strEncryContent = UtilityHelper.Serialize(data_);
            lock (_lock)
            {
                XmlHelper.Serialize(FacebookTokenPath, strEncryContent);
            }
            return data_;
        }

        public static void ClearSession()
        {
            PropertyData data = new PropertyData(default(DateTime), string.Empty, string.Empty);
            string strEncryContent = UtilityHelper.Serialize(data);
            try
            {
                lock (_lock)
                {
                    XmlHelper.Serialize(FacebookTokenPath, strEncryContent);
                }
            }
            catch { }
        }

        public static void ClearSession(string strAccount)
        {
            // A token for this account that is still within its window is kept; the file is
            // cleared only when Get yields no token.
            if (String.IsNullOrEmpty(Get(strAccount).strAccessToken))
                ClearSession();
        }

        /// <summary>
        /// An instance with a default StartTime and empty strings means there is no session; Get
        /// returns such an instance instead of null.
        /// </summary>
        public struct PropertyData
        {
            public DateTime StartTime;

            public string strAccount;
            public string strAccessToken;

            public PropertyData(DateTime dt, string strAcc, string strToken)
            {
                StartTime = dt;
                strAccount = strAcc;
                strAccessToken = strToken;
            }
        }
    }
}
