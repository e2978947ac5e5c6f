using System.Collections.Generic;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// The envelope of every store answer: the result code and message sit beside the data fields.
    /// </summary>
    internal class InnerGameStoreResult
    {
        private int _code = (int)GameStoreResultCodes.None;

        public int Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public string Message { get; set; }

        public GameStoreResultCodes ResultCode
        {
            get { return (GameStoreResultCodes)_code; }
        }
    }

    internal class InnerGameStoreListResult<T> : InnerGameStoreResult
    {
        public int Total { get; set; }

        public List<T> Items { get; set; }
    }
}
