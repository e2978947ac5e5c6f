using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Ixtelin.Evnelia.Services
{
    /// <summary>
    /// Vdf file operation helper
    /// </summary>
    internal static class VdfFile
    {
        /// <summary>
        /// Reads VDF and returns the corresponding object.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public static List<VdfItem> ReadVdf(string filePath)
        {
            List<VdfItem> vdfObjList = new List<VdfItem>();
            try
            {
                using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                using (var streamReader = new StreamReader(fileStream))
                {
                    do
                    {
                        VdfItem vdfObjTemp = ReadVdfItem(streamReader, null);
                        if (vdfObjTemp != null)
                        {
                            vdfObjList.Add(vdfObjTemp);
                        }
                    }
                    while (!streamReader.EndOfStream);
                }
            }
            catch (IOException e)
            {
                UtilityHelper.PrintLog(e.ToString());
                vdfObjList.Clear();
                return vdfObjList;
            }
            return vdfObjList;
        }
        /// <summary>
        /// Reads the VDF item.
        /// </summary>
        /// <param name="r">The r.</param>
        /// <param name="vdfItemName">Name of the VDF item.</param>
        private static VdfItem ReadVdfItem(StreamReader r, string vdfItemName)
        {
            VdfItem vdfObj = null;

            bool readValueStarted = false;
            if (!string.IsNullOrWhiteSpace(vdfItemName))
            {
                vdfObj = new VdfItem { Name = vdfItemName };
            }

            string value = null;
            do
            {
                value = r.ReadLine();

                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (vdfObj == null)
                    {
                        string vdfItemNameTemp = GetVdfItemName(value);
                        if (!string.IsNullOrWhiteSpace(vdfItemNameTemp))
                        {
                            vdfObj = new VdfItem { Name = vdfItemNameTemp };
                        }
                    }
                    else if (!readValueStarted)
                    {
                        readValueStarted = IsVdfItemStart(value);
                    }
                    else if (GetVdfItemProperty(value).Key != null)
                    {
                        var kvPair = GetVdfItemProperty(value);
                        vdfObj.Properties.AddOrUpdate(kvPair.Key, kvPair.Value);
                    }
                    else if (!string.IsNullOrWhiteSpace(GetVdfItemName(value)))
                    {
                        VdfItem vdfObjTemp = ReadVdfItem(r, GetVdfItemName(value));
                        vdfObj.Properties.AddOrUpdate(vdfObjTemp.Name, vdfObjTemp);
                    }
                    else if (IsVdfItemEnd(value))
                    {
                        break;
                    }
                }
            }
            while (!r.EndOfStream);

            return vdfObj;
        }
        /// <summary>
        /// Adds or updates.
        /// </summary>
        /// <param name="self">The self.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        private static void AddOrUpdate(this Dictionary<string, object> self, string name, object value)
        {
            if (self.ContainsKey(name))
            {
                self[name] = value;
            }
            else
            {
                self.Add(name, value);
            }
        }
        /// <summary>
        /// Determines whether [is VDF item start] [the specified data].
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>
        ///   <c>true</c> if [is VDF item start] [the specified data]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsVdfItemStart(string data)
        {
            return Regex.IsMatch(data, @"^\s*[{]\s*$");
        }
        /// <summary>
        /// Determines whether [is VDF item end] [the specified data].
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>
        ///   <c>true</c> if [is VDF item end] [the specified data]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsVdfItemEnd(string data)
        {
            return Regex.IsMatch(data, @"^\s*[}]\s*$");
        }
        /// <summary>
        /// Gets the VDF item property.
        /// </summary>
        /// <param name="data">The data.</param>
        private static KeyValuePair<string, string> GetVdfItemProperty(string data)
        {
            Match m = Regex.Match(data, @"^\s*""\s*(?<key>\w+)\s*""\s*""\s*(?<value>[^""]*?)\s*""\s*$");
            if (m.Success)
            {
                return new KeyValuePair<string, string>(m.Groups["key"].Value, m.Groups["value"].Value);
            }

            return new KeyValuePair<string, string>(null, null);
        }
        /// <summary>
        /// Gets the name of the VDF item.
        /// </summary>
        /// <param name="data">The data.</param>
        private static string GetVdfItemName(string data)
        {
            Match m = Regex.Match(data, @"^\s*""\s*(?<name>\w+)\s*""\s*$");
            if (m.Success)
            {
                return m.Groups["name"].Value;
            }

            return null;
        }
    }
}
