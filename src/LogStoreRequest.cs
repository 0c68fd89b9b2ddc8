/*
 * Sends purchase records for three stores to a remote store service over Thrift, using JSON on an
 * HTTP transport, and hands each reply to a caller's callback. Each public coroutine builds a
 * request stamped with the app bundle id and the current local time. It then runs a worker that
 * tries SendAsync up to three times and passes the outcome to ProccessRequestResult. SendAsync
 * runs the blocking send and receive on thread-pool threads while the coroutine polls a shared
 * flag once per frame.
 */
using System;
using System.Collections;
using System.Threading;
using com.cyrevex.dragracing.protocol.store;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

public class LogStoreRequest {

    private static void ProccessTransportData<T>(TWebGLUnityHttpClient transport, Func<object> recvFunc, LogStoreResult<T> result) {
        if (string.IsNullOrEmpty(transport.Error)) {
            result.data = (T)recvFunc.Invoke();
        } else {
            result.message = string.Format("LogStoreRequest: {0}", transport.Error);
        }
    }

    /// <summary>
    /// Each call builds its own transport, protocol and client, so retries never share a
    /// connection. The done flag and the exception string are shared between the pool thread and
    /// the coroutine. The send must finish before the receive starts, because the reply is read
    /// through the same client.
    /// </summary>
    private static IEnumerator SendAsync<TRequest, TResult>(string serverAddr, TRequest request, Func<StoreService.Client, Action<TRequest>> getSendMethod, Func<StoreService.Client, Func<object>> getRecvFunc, LogStoreResult<TResult> res) where TResult: class {
		bool done = false;
		THttpClient transport = new THttpClient(new Uri(serverAddr));
		TJSONProtocol protocol = new TJSONProtocol(transport);
		StoreService.Client client = new StoreService.Client(protocol);
		transport.Open();
		// done stays true while a work item runs; the item clears it at its end, which releases
		// the wait loop below.
		done = true;
		string exception = null;
		ThreadPool.QueueUserWorkItem((callBack) => {
			try {
				getSendMethod(client)(request);
			} catch(Exception e) {
				exception = e.GetType() + " " + e.Message;
			}
			done = false;
		});
		// yield return null resumes on the next frame, so this checks once per frame until the
		// send work item has finished.
		while (done) {
			yield return null;
		}
		// A failed send skips the receive and leaves res.data null, so the worker counts the
		// attempt as failed.
		if (exception != null) {
			res.message = exception;
			yield break;
		}
		done = true;
		ThreadPool.QueueUserWorkItem((callBack) => {
			try {
				object result = getRecvFunc(client)();
				// as gives null when the reply is not a TResult, which the worker also treats as a
				// failed attempt; the class constraint on TResult is what allows as here.
				res.data = result as TResult;
			} catch(Exception e) {
				exception = e.GetType() + " " + e.Message;
			}
			done = false;
		});
		while (done) {
			yield return null;
		}
		if (exception != null) {
			res.message = exception;
		}
    }

    #region LogGooglePlayPurchaseRequest

    private class LogGooglePlayPurchaseResult: LogStoreResult<LogGooglePlayPurchaseResponse> { }

    /// <summary>
    /// attempts drops from 3 to 2 to 1 to 0 after failed tries, and the do-while stops at 0, so
    /// there are at most three sends. The same res is reused for every try, and the loop ends as
    /// soon as one try leaves data non-null.
    /// </summary>
    private static IEnumerator LogGooglePlayPurchaseWorker(string serverAddr, LogGooglePlayPurchaseRequest request, Action<LogGooglePlayPurchaseResult> onResult) {
        int attempts = 3;
        LogGooglePlayPurchaseResult res = new LogGooglePlayPurchaseResult() { data = null, message = string.Empty };
        do {
            yield return SendAsync(serverAddr, request,
                (client) => client.send_logGooglePlayPurchase,
                (client) => client.recv_logGooglePlayPurchase,
                res);
            if (res.data != null) {
                break;
            }
        } while (--attempts > 0);
        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// The address comes from LogStoreSettings, whose ServerAddr returns the production address.
    /// </summary>
    public static IEnumerator LogGooglePlayPurchaseRequest(string playerUUID, string productId, string purchaseToken, Action<LogGooglePlayPurchaseResponse> onResponse) {
        string serverAddr = LogStoreSettings.Instance.ServerAddr;
        LogGooglePlayPurchaseResult result = null;
        LogGooglePlayPurchaseRequest request = new LogGooglePlayPurchaseRequest {
            AppBundle = UnityEngine.Application.bundleIdentifier,
            Date = DateTime.Now.ToMilisecondsTimestamp(),
            ProductId = productId,
            Uuid = playerUUID,
            PurchaseToken = purchaseToken,
        };
        // result is assigned through the worker's callback, and the lines after this yield read it
        // as set.
        yield return LogGooglePlayPurchaseWorker(serverAddr, request, sendResult => {
            result = sendResult;
        });
        // Among the three requests, only this one logs the worker message here;
        // ProccessRequestResult logs it again when data is null.
        if (!string.IsNullOrEmpty(result.message)) {
            UnityEngine.Debug.LogError("LogGooglePlayPurchaseRequest error: " + result.message);
        }
        ProccessRequestResult(result, onResponse);
    }
    #endregion

    #region LogIOSPurchaseRequest

    private class LogIOSPurchaseResult: LogStoreResult<LogIOSPurchaseResponse> { }

    private static IEnumerator LogIOSPurchaseWorker(string serverAddr, LogIOSPurchaseRequest request, Action<LogIOSPurchaseResult> onResult) {
        int attempts = 3;
        LogIOSPurchaseResult res = new LogIOSPurchaseResult() { data = null, message = string.Empty };
        do {
            yield return SendAsync(serverAddr, request,
                (client) => client.send_logIOSPurchase,
                (client) => client.recv_logIOSPurchase,
                res);
            if (res.data != null) {
                break;
            }
        } while (--attempts > 0);
        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Same flow as the Google Play request, but it sends receipt data instead of a purchase token
    /// and has no extra log line.
    /// </summary>
    public static IEnumerator LogIOSPurchaseRequest(string playerUUID, string productId, string recieptData, Action<LogIOSPurchaseResponse> onResponse) {
        string serverAddr = LogStoreSettings.Instance.ServerAddr;
        LogIOSPurchaseResult result = null;
        LogIOSPurchaseRequest request = new LogIOSPurchaseRequest {
            AppBundle = UnityEngine.Application.bundleIdentifier,
            Date = DateTime.Now.ToMilisecondsTimestamp(),
            ProductId = productId,
            Uuid = playerUUID,
            ReceiptData = recieptData
        };
        yield return LogIOSPurchaseWorker(serverAddr, request, sendResult => {
            result = sendResult;
        });
        ProccessRequestResult(result, onResponse);
    }

    #endregion

    #region LogGameKitPurchaseRequest

    private class LogGameKitPurchaseResult: LogStoreResult<LogGameKitPurchaseResponse> { }

    private static IEnumerator LogGameKitPurchaseWorker(string serverAddr, LogGameKitPurchaseRequest request, Action<LogGameKitPurchaseResult> onResult) {
        int attempts = 3;
        LogGameKitPurchaseResult res = new LogGameKitPurchaseResult() { data = null, message = string.Empty };
        do {
            yield return SendAsync(serverAddr, request,
                (client) => client.send_logGameKitPurchase,
                (client) => client.recv_logGameKitPurchase,
                res);
            if (res.data != null) {
                break;
            }
        } while (--attempts > 0);
        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Same flow again, with a receipt field for the GameKit call.
    /// </summary>
    public static IEnumerator LogGameKitPurchaseRequest(string playerUUID, string productId, string reciept, Action<LogGameKitPurchaseResponse> onResponse) {
        string serverAddr = LogStoreSettings.Instance.ServerAddr;
        LogGameKitPurchaseResult result = null;
        LogGameKitPurchaseRequest request = new LogGameKitPurchaseRequest {
            AppBundle = UnityEngine.Application.bundleIdentifier,
            Date = DateTime.Now.ToMilisecondsTimestamp(),
            ProductId = productId,
            Uuid = playerUUID,
            Receipt = reciept
        };
        yield return LogGameKitPurchaseWorker(serverAddr, request, sendResult => {
            result = sendResult;
        });
        ProccessRequestResult(result, onResponse);
    }

    #endregion

    /// <summary>
    /// Logs message when data is null, then hands data, null included, to onResponse.SafetyInvoke.
    /// An exception raised in this block is logged with Debug.LogException rather than escaping
    /// into the coroutine.
    /// </summary>
    private static void ProccessRequestResult<TResult>(LogStoreResult<TResult> result, Action<TResult> onResponse) {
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
