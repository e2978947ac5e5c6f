/*
 * Numeric result codes. None is int.MinValue, and the numbers differ from
 * GameStoreResponseStatuses even where the names match.
 */
namespace Ixtelin.GameStore.Models
{
    internal enum GameStoreResultCodes
    {
        Success = 1,
        Failed = -1,
        ParameterError = -2,
        AccountFrozen = -3,
        TooOften = -4,
        NotReviewAccount = 10000,
        ServerMaintaining = 10001,
        ServerIsPreparing = 10002,
        ClientVersionIncompatible = 10003,
        None = -2147483648,
    }
}
