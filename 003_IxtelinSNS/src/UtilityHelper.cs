using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

namespace Ixtelin.SNS
{
    internal static class UtilityHelper
    {
        #region Extended Method For Dictionary
        /// <summary>
        /// Do the standard form url encoded query strin name value pairs.
        /// </summary>
        internal static string ToFormUrlEncodedQuery(this IDictionary<string, string> paramerters)
        {
            return string.Join("&", paramerters.Select(item => string.Format("{0}={1}", Uri.EscapeDataString(item.Key), Uri.EscapeDataString(item.Value))).ToArray<string>());
        }

        /// <summary>
        /// Do the quotation mark query string name value pair.
        /// </summary>
        internal static string ToQueryQuotationMark(this IDictionary<string, string> paramerters)
        {
            return string.Join(",", paramerters.Select(item => string.Format("{0}=\"{1}\"", item.Key, item.Value)).ToArray<string>());
        }

        /// <summary>
        /// Do the query string name value pair.
        /// </summary>
        internal static string ToQuery(this IDictionary<string, string> paramerters)
        {
            return string.Join("&", paramerters.Select(item => string.Format("{0}={1}", item.Key, item.Value)).ToArray<string>());
        }

        /// <summary>
        /// Parse the query string into name value pairs.
        /// </summary>
        /// <param name="query">The query string.</param>
        internal static IDictionary<string, string> GenerateQueryDictionary(this string query)
        {
            if (string.IsNullOrEmpty(query))
                throw new System.ArgumentException("Query string is null or empty.");

            var queryCollection = query.Split('&');
            var dictionary = new Dictionary<string, string>();
            foreach (var item in queryCollection)
            {
                var pair = item.Split(new[] { '=' }, 2);
                dictionary.Add(Uri.UnescapeDataString(pair[0]), pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty);
            }

            return dictionary;
        }
        #endregion

        #region Extended Method For String
        /// <summary>
        /// Serializes an object to XML.
        /// </summary>
        /// <returns>An XML formatted string containing the serialized object.</returns>
        internal static string Serialize(this object objectToSerialize)
        {
            // Convert the item to a string.
            using (System.IO.StringWriter serializedItemWriter = new System.IO.StringWriter())
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add("", "");
                XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType());
                serializer.Serialize(serializedItemWriter, objectToSerialize, ns);
                return serializedItemWriter.ToString();
            }            
        }

        /// <summary>
        /// Deserializes XML to an object.
        /// </summary>
        /// <typeparam name="T">The type of the desired object.</typeparam>
        /// <returns>The deserialized object.</returns>
        internal static T Deserialize<T>(this string xmlString)
        {
            // Load the XML string into a new string reader object.
            using (System.IO.StringReader xmlStringReader = new System.IO.StringReader(xmlString))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(T));
                return (T)deserializer.Deserialize(xmlStringReader);
            }
        }
        #endregion
    }
}
