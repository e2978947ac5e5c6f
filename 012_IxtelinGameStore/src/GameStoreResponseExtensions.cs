/*
 * Turns RestSharp responses into the store's response types. Fill classifies the transport outcome
 * into a status. For typed calls, a clean transport result is then refined by the result code in
 * the body, whose name is matched against the status enum. Generic carries a status, description,
 * exception and HTTP code across to a response of another data type.
 */
using System;
using System.Net;
using Ixtelin.GameStore.Models;
using RestSharp;

namespace Ixtelin.GameStore
{
    public static class GameStoreResponseExtensions
    {
        /// <summary>
        /// Copies the status of a response into a response of another data type (the data stays unset).
        /// </summary>
        public static IGameStoreResponse<T> Generic<T>(this IGameStoreResponse response)
        {
            return new GameStoreResponse<T>
            {
                Status = response.Status,
                Description = response.Description,
                Exception = response.Exception,
                HttpStatusCode = response.HttpStatusCode
            };
        }

        internal static IGameStoreResponse ToGameStoreResponse(this IRestResponse response)
        {
            var result = new GameStoreResponse();
            Fill(result, response);
            return result;
        }

        internal static IGameStoreResponse<T> ToGameStoreResponse<T>(this IRestResponse<T> response) where T : InnerGameStoreResult
        {
            var result = new GameStoreResponse<T>();
            // When Fill returns false, the transport status and description stand and Data stays
            // unset.
            if (Fill(result, response))
            {
                if (response.Data == null)
                {
                    // A 2xx answer with no deserialized body still counts as a failure.
                    result.Status = GameStoreResponseStatuses.Failed;
                    result.Description = "Empty answer";
                }
                else
                {
                    result.Status = ToStatus(response.Data.ResultCode);
                    result.Description = response.Data.Message;
                    // Data is exposed only on Success; any other result code keeps the server's
                    // message but leaves the payload out.
                    if (result.Status == GameStoreResponseStatuses.Success)
                    {
                        result.Data = response.Data;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps the transport result; returns true when the answer arrived whole, with a 2xx status.
        /// </summary>
        private static bool Fill(GameStoreResponse result, IRestResponse response)
        {
            result.HttpStatusCode = response.StatusCode;
            result.Exception = response.ErrorException;
            // Preset to the transport error text; only the HTTP-error branch replaces it.
            result.Description = response.ErrorMessage;
            // A code of 0 means no HTTP status was received, so it skips the 2xx range test and
            // falls through to the transport checks.
            int code = (int)response.StatusCode;
            if (response.ResponseStatus == ResponseStatus.Aborted)
            {
                // Abort and timeout are tested first, so they take precedence over any status
                // code.
                result.Status = GameStoreResponseStatuses.Cancel;
            }
            else if (response.ResponseStatus == ResponseStatus.TimedOut)
            {
                result.Status = GameStoreResponseStatuses.TimeOut;
            }
            else if (code != 0 && (code < 200 || code > 299))
            {
                result.Status = GameStoreResponseStatuses.HttpError;
                result.Description = response.StatusDescription;
            }
            else if (response.ResponseStatus != ResponseStatus.Completed || response.ErrorException != null)
            {
                // Reached with a 2xx or zero code when the request did not complete or an
                // ErrorException was set anyway.
                result.Status = GameStoreResponseStatuses.Exception;
            }
            else
            {
                result.Status = GameStoreResponseStatuses.Success;
                return true;
            }
            return false;
        }

        private static GameStoreResponseStatuses ToStatus(GameStoreResultCodes code)
        {
            GameStoreResponseStatuses status;
            // Maps by name: a defined result code whose name also exists in
            // GameStoreResponseStatuses becomes that status. An undefined code, or a name the
            // status enum lacks, becomes Failed.
            if (Enum.IsDefined(typeof(GameStoreResultCodes), code) && Enum.TryParse(code.ToString(), out status))
            {
                return status;
            }
            return GameStoreResponseStatuses.Failed;
        }
    }
}
