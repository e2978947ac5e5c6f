/*
 * Reads the OAuth2 result from the redirect address: query and fragment are joined by '&' and
 * split into name=value pairs. Names match ignoring case, a later duplicate wins, pieces with no
 * name before '=' are skipped, and absent values stay null.
 */
using System;
using System.Collections.Generic;

namespace Ixtelin.CloudDrive.Dropbox.Models
{
    /// <summary>
    /// OAuth2 授权结果, 由重导网址(fragment 或 query)解析
    /// </summary>
    public class AuthorizeInfo
    {
        public string Access_Token { get; private set; }
        public string Error { get; private set; }
        public string Error_Description { get; private set; }

        public AuthorizeInfo(string url)
        {
            var uri = new Uri(url);
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in (uri.Query.TrimStart('?') + "&" + uri.Fragment.TrimStart('#')).Split('&'))
            {
                var index = part.IndexOf('=');
                if (index > 0)
                {
                    values[part.Substring(0, index)] = Uri.UnescapeDataString(part.Substring(index + 1).Replace('+', ' '));
                }
            }

            string value;
            Access_Token = values.TryGetValue("access_token", out value) ? value : null;
            Error = values.TryGetValue("error", out value) ? value : null;
            Error_Description = values.TryGetValue("error_description", out value) ? value : null;
        }
    }
}
