/*
 * Converts the outcome of a RestSharp call into a BaseResult-derived object. ToErrorCode looks at
 * the transport status first and checks the HTTP status only when the request completed. ToResult
 * copies that code, the numeric status, a message and the exception into a new result. The typed
 * ToResult builds on it and passes the response data to a caller's fill delegate only on success.
 * Generic rewraps an untyped response so it can take that typed path.
 */
using System;
using System.Net;
using RestSharp;
using Ixtelin.CloudDrive.InterfaceDefine;

namespace Ixtelin.CloudDrive.ToolKit
{
    /// <summary>
    /// Turns RestSharp responses into the clients' results: a 2xx is Success, 404 NotFound, another
    /// status HttpError; an aborted (cancelled) request is Cancel, a timeout TimeOut, a transport error
    /// Exception.
    /// </summary>
    public static class RestSharpHelper
    {
        public static bool IsSuccess(HttpStatusCode statusCode)
        {
            // Half-open range: 200 and 299 pass, while 199 and 300 fail.
            return (int)statusCode >= 200 && (int)statusCode < 300;
        }

        public static bool IsSuccess(IRestResponse response)
        {
            // Both checks are needed, so a request that timed out or hit a transport error never
            // counts as success, whatever StatusCode holds.
            return response != null && response.ResponseStatus == ResponseStatus.Completed && IsSuccess(response.StatusCode);
        }

        public static CustomErrorCodeEnum ToErrorCode(IRestResponse response)
        {
            switch (response.ResponseStatus)
            {
                case ResponseStatus.Completed:
                    if (IsSuccess(response.StatusCode))
                    {
                        return CustomErrorCodeEnum.Success;
                    }
                    // Only 404 is told apart; 401, 500 or a 3xx that reaches here all become
                    // HttpError.
                    return response.StatusCode == HttpStatusCode.NotFound ? CustomErrorCodeEnum.NotFound : CustomErrorCodeEnum.HttpError;
                case ResponseStatus.Aborted:
                    return CustomErrorCodeEnum.Cancel;
                case ResponseStatus.TimedOut:
                    return CustomErrorCodeEnum.TimeOut;
                case ResponseStatus.Error:
                    return CustomErrorCodeEnum.Exception;
                default:
                    // Covers ResponseStatus.None and any other value.
                    return CustomErrorCodeEnum.UnknowError;
            }
        }

        public static TResult ToResult<TResult>(IRestResponse response) where TResult : BaseResult, new()
        {
            var result = new TResult();
            result.CustomErrorCode = ToErrorCode(response);
            // Set for every outcome, so a success carries 200 and a missing resource carries 404
            // next to NotFound.
            result.HttpErrorCode = (int)response.StatusCode;
            // The transport error text wins; the server's reason phrase is used only when
            // ErrorMessage is null.
            result.ResultDescription = response.ErrorMessage ?? response.StatusDescription;
            result.Ex = response.ErrorException;
            return result;
        }

        /// <summary>
        /// As ToResult, then on success lets fill copy the response data into the result.
        /// </summary>
        public static TResult ToResult<TResult, TData>(IRestResponse<TData> response, Action<TResult, TData> fill) where TResult : BaseResult, new()
        {
            var result = ToResult<TResult>(response);
            // On failure fill is skipped and the result's data fields stay as new TResult() left
            // them; a null fill is allowed.
            if (result.CustomErrorCode == CustomErrorCodeEnum.Success && fill != null)
            {
                fill(result, response.Data);
            }
            return result;
        }

        /// <summary>
        /// The same response typed for another data type (no data).
        /// </summary>
        public static IRestResponse<T> Generic<T>(IRestResponse response)
        {
            // Only these seven members are copied. Data keeps its default, so a fill delegate run
            // on the typed result receives default(T).
            return new RestResponse<T>
            {
                Request = response.Request,
                ResponseStatus = response.ResponseStatus,
                StatusCode = response.StatusCode,
                StatusDescription = response.StatusDescription,
                Content = response.Content,
                ErrorMessage = response.ErrorMessage,
                ErrorException = response.ErrorException
            };
        }
    }
}
