using System;
using System.Text;

namespace Ixtelin.Evnelia.ImportLibrary
{
    internal static class UtilityHelper
    {
        /// <summary>
        /// A native status code as a result; a code the enum does not hold is Unknown.
        /// </summary>
        public static NativeOperateResult ConvertToStatusCode(int statusCode)
        {
            if (Enum.IsDefined(typeof(NativeOperateResult), statusCode))
            {
                return (NativeOperateResult)statusCode;
            }

            return NativeOperateResult.Unknown;
        }

        public static NativeBoostState ConvertToBoostState(int state)
        {
            return (NativeBoostState)state;
        }

        /// <summary>
        /// The native modules return their XML without a declaration.
        /// </summary>
        public static string ToStandardXml(string str)
        {
            var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-16\"?>");
            sb.Append(str);
            return sb.ToString();
        }
    }
}
