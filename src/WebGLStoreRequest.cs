/*
 * Requests WebGL store data, such as purchase URLs, waiting purchases and the market item list,
 * from the store service over Thrift. The caller supplies the server address. Each public
 * coroutine builds a request, runs a worker that calls SendAsync up to three times until a reply
 * arrives, and passes the result to ProccessRequestResult. That method logs failures and hands the
 * reply to the callback. SendAsync yields the transport's own SendData enumerator, so no extra
 * threads are involved.
 */
using System;
using System.Collections;
using com.cyrevex.dragracing.protocol.store;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

public class WebGLStoreRequest {

    /// <summary>
    /// Reads the reply only when the transport reports no error. Otherwise the error text is stored
    /// in message with a ChampionshipService prefix and data is left null, so the worker tries
    /// again. The (T) cast throws InvalidCastException if recv returns an object of another type.
    /// </summary>
    private static void ProccessTransportData<T>(TWebGLUnityHttpClient transport, Func<object> recvFunc, WebGlStoreResult<T> result) {
        if (string.IsNullOrEmpty(transport.Error)) {
            result.data = (T)recvFunc.Invoke();
        } else {
            result.message = string.Format("ChampionshipService: {0}", transport.Error);
        }
    }

    /// <summary>
    /// Order matters here. The send method writes the call through the protocol into the transport,
    /// and the yielded SendData must finish before the reply is read. recv runs only through
    /// ProccessTransportData, and only when no transport error was recorded. A fresh transport and
    /// client are made on each call.
    /// </summary>
    private static IEnumerator SendAsync<TRequest, TResult>(string serverAddr, TRequest request, Func<StoreService.Client, Action<TRequest>> getSendMethod, Func<StoreService.Client, Func<object>> getRecvFunc, WebGlStoreResult<TResult> res) {
        TWebGLUnityHttpClient transport = new TWebGLUnityHttpClient(serverAddr);
        TJSONProtocol protocol = new TJSONProtocol(transport);
        StoreService.Client client = new StoreService.Client(protocol);
        transport.Open();
        // getSendMethod selects a send_ method bound to this client, and the second call invokes
        // it with the request.
        getSendMethod(client)(request);
        yield return transport.SendData();
        ProccessTransportData(transport, getRecvFunc(client), res);
    }

    private static IEnumerator Send<TResult>(string serverAddr, Func<StoreService.Client, Action> getSendMethod, Func<StoreService.Client, Func<object>> getRecvFunc, WebGlStoreResult<TResult> res) {
        TWebGLUnityHttpClient transport = new TWebGLUnityHttpClient(serverAddr);
        TCompactProtocol protocol = new TCompactProtocol(transport);
        StoreService.Client client = new StoreService.Client(protocol);
        transport.Open();
        getSendMethod(client)();
        yield return transport.SendData();
        ProccessTransportData(transport, getRecvFunc(client), res);
    }

    #region GetWebGlPurchaseUrlRequest

    private class GetWebGlPurchaseUrlResult: WebGlStoreResult<WebGlStoreGetPurchaseUrlResponse> { }

    /// <summary>
    /// attempts goes 3, 2, 1, 0, so there are at most three tries. A try succeeds once res.data is
    /// non-null. When all tries fail, res keeps the message written by the last one.
    /// </summary>
    private static IEnumerator GetWebGlPurchaseUrlWorker(string serverAddr, WebGlStoreGetPurchaseUrlRequest request, Action<GetWebGlPurchaseUrlResult> onResult) {
        int attempts = 3;
        GetWebGlPurchaseUrlResult res = new GetWebGlPurchaseUrlResult() { data = null, message = string.Empty };
        do {
            yield return SendAsync(serverAddr, request,
                (client) => client.send_getWebGlPurchaseUrl,
                (client) => client.recv_getWebGlPurchaseUrl,
                res);
            if (res.data != null) {
                break;
            }
        } while (--attempts > 0);
        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// The server address comes from the caller, and the payload is copied into the request as
    /// given.
    /// </summary>
    public static IEnumerator GetWebGlPurchaseUrlRequest(string serverAddr, string userUUID, string itemStoreId, string payload, Action<WebGlStoreGetPurchaseUrlResponse> onResponse) {
        GetWebGlPurchaseUrlResult result = null;
        WebGlStoreGetPurchaseUrlRequest request = new WebGlStoreGetPurchaseUrlRequest {
            UserUUID = userUUID,
            ItemStoreId = itemStoreId,
            Payload = payload,
        };
        // result is set by the worker's callback and read after this yield.
        yield return GetWebGlPurchaseUrlWorker(serverAddr, request, sendResult => {
            result = sendResult;
        });
        ProccessRequestResult(result, onResponse);
    }

    #endregion

    #region GetWebGlWaitedPurchasesRequest

    private class GetWebGlWaitedPurchasesResult: WebGlStoreResult<WebGlStoreGetWaitedPurchasesResponse> { }

    /// <summary>
    /// Uses the same three-try scheme as the purchase URL worker, here for the waiting-purchases
    /// call.
    /// </summary>
    private static IEnumerator GetWebGlWaitedPurchasesWorker(string serverAddr, WebGlStoreGetWaitedPurchasesRequest request, Action<GetWebGlWaitedPurchasesResult> onResult) {
        int attempts = 3;
        GetWebGlWaitedPurchasesResult res = new GetWebGlWaitedPurchasesResult() { data = null, message = string.Empty };
        do {
            yield return SendAsync(serverAddr, request,
                (client) => client.send_getWebGlWaitedPurchases,
                (client) => client.recv_getWebGlWaitedPurchases,
                res);
            if (res.data != null) {
                break;
            }
        } while (--attempts > 0);
        onResult.SafetyInvoke(res);
    }

    public static IEnumerator GetWebGlWaitedPurchasesRequest(string serverAddr, string userUUID, Action<WebGlStoreGetWaitedPurchasesResponse> onResponse) {
        GetWebGlWaitedPurchasesResult result = null;
        // The only field sent is the user id.
        WebGlStoreGetWaitedPurchasesRequest request = new WebGlStoreGetWaitedPurchasesRequest {
            UserUUID = userUUID,
        };
        yield return GetWebGlWaitedPurchasesWorker(serverAddr, request, sendResult => {
            result = sendResult;
        });
        ProccessRequestResult(result, onResponse);

    }

    #endregion

    #region GetWebGlMarketItemListRequest

    private class GetWebGlMarketItemListResult: WebGlStoreResult<WebGlStoreMarketGetItemListResponse> { }

    private static IEnumerator GetWebGlMarketItemListWorker(string serverAddr, WebGlStoreMarketGetItemListRequest request, Action<GetWebGlMarketItemListResult> onResult) {
        int attempts = 3;
        GetWebGlMarketItemListResult res = new GetWebGlMarketItemListResult() { data = null, message = string.Empty };
        do {
            yield return SendAsync(serverAddr, request,
                (client) => client.send_getWebGlMarketItemList,
                (client) => client.recv_getWebGlMarketItemList,
                res);
            if (res.data != null) {
                break;
            }
        } while (--attempts > 0);
        onResult.SafetyInvoke(res);
    }

    public static IEnumerator GetWebGlMarketItemListRequest(string serverAddr, Action<WebGlStoreMarketGetItemListResponse> onResponse) {
        GetWebGlMarketItemListResult result = null;
        // This request has no fields to set.
        WebGlStoreMarketGetItemListRequest request = new WebGlStoreMarketGetItemListRequest {
        };
        yield return GetWebGlMarketItemListWorker(serverAddr, request, sendResult => {
            result = sendResult;
        });
        ProccessRequestResult(result, onResponse);
    }

    #endregion

    /// <summary>
    /// Logs message when data is null, then hands data, null included, to onResponse.SafetyInvoke.
    /// An exception raised in this block is logged instead of escaping into the coroutine.
    /// </summary>
    private static void ProccessRequestResult<TResult>(WebGlStoreResult<TResult> result, Action<TResult> onResponse) {
        try {
            if (result.data == null) {
                Debug.LogError(result.message);
            }
            onResponse.SafetyInvoke(result.data);
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }
}
