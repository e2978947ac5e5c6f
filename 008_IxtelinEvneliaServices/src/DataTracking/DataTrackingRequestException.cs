using System;
using System.Net;

namespace Ixtelin.Evnelia.Services.DataTracking
{
    /// <summary>
    ///     A data tracking request was answered with another status than OK.
    /// </summary>
    public class DataTrackingRequestException : Exception
    {
        public HttpStatusCode HttpStatusCode { get; private set; }

        public DataTrackingRequestException(HttpStatusCode httpStatusCode)
            : base(string.Format("The data tracking request failed, http status: {0}", httpStatusCode))
        {
            HttpStatusCode = httpStatusCode;
        }
    }
}
