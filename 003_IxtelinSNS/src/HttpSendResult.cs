/*
 * Holds the outcome of a send: its status, error code, text description and a key; the constructor
 * sets every field from its arguments.
 */
namespace Ixtelin.SNS
{
    /// <summary>
    /// As a struct it is copied on assignment, and a default value leaves both strings null.
    /// </summary>
    public struct HttpSendResult
    {
        public ResultType status;

        public HttpSendErrorCode nErrorCode;

        public string strDescription;

        public string OnlyKey;

        public HttpSendResult(ResultType type, HttpSendErrorCode nCode, string strDes, string onlykey)
        {
            this.status = type;
            this.nErrorCode = nCode;
            this.strDescription = strDes;
            this.OnlyKey = onlykey;
        }
    }
}
