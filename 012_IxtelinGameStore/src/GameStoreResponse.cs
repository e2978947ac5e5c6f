/*
 * Plain settable result object carrying a status, description, exception and HTTP status code; the
 * generic subclass adds a typed Data payload alongside those fields.
 */
using System;
using System.Net;

namespace Ixtelin.GameStore {
  public class GameStoreResponse : IGameStoreResponse {
    #region  IGameStoreResponse Members

    public GameStoreResponseStatuses Status { get; set; }

    public string Description { get; set; }

    public Exception Exception { get; set; }

    public HttpStatusCode HttpStatusCode { get; set; }

    #endregion
  }

  public class GameStoreResponse<T> : GameStoreResponse, IGameStoreResponse<T> {
    #region IGameStoreResponse<T> Members

    public T Data { get; set; }

    #endregion
  }
}
