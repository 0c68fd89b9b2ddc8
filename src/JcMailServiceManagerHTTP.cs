using System.Collections.Generic;
using System.Net.Sockets;
using Assets.Scripts.Network.JcMailService.Extensions;
using com.selsario.services;
using JcClasses.Threads;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

/// <summary>
/// Coroutine HTTP client using JSON, for platforms where a raw socket is not available; results
/// come back through callbacks, not return values.
/// </summary>
public class JcMailServiceManagerHTTP : JcMailServiceManageAbstract
{
    /// <summary>
    /// Sets no port; the HTTP url carries the whole endpoint.
    /// </summary>
    public static void Init()
    {
        if (_X509Certificate == null)
        {
            _X509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Convert.FromBase64String(JcMailServiceSettings.GetRSAB64PublicKey()));
        }

        if (string.IsNullOrEmpty(serverAddress))
        {
            serverAddress = JcMailServiceSettings.ProductionServerHTTPUrl;
        }
    }

    /// <summary>
    /// Send and receive are split so the coroutine can yield while the request is in flight; the
    /// socket error callback is accepted but never called here.
    /// </summary>
    private static System.Collections.IEnumerator Send<TResponse>(System.Func<TResponse> initResponse, System.Action<TResponse, SocketException> setSocketException, System.Action<MailService.Client> sendFunction, System.Func<MailService.Client, TResponse> reciveFunction, System.Action<TResponse> onResponseRecived)
    {
        var result = initResponse.Invoke();
        var transport = new TWebGLUnityHttpClient(serverAddress);
        using (var protocol = new TJSONProtocol(transport))
        {
            var client = new MailService.Client(protocol);
            transport.Open();
            sendFunction.Invoke(client);
            // The reply is read only after this yield ends.
            yield return transport.SendData();
            // reciveFunction runs only through this helper, so when it does not call back the
            // result stays the initial Fail response.
            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => { result = reciveFunction.Invoke(client); });
            transport.Close();
        }

        // The callback runs once, after the transport is closed.
        onResponseRecived.SafetyInvoke(result);
    }

    #region="Send"

    public static System.Collections.IEnumerator GetUnreadedCount(string accessToken, System.Action<GetUnreadCountResponse> onResult)
    {
        // Each wrapper returns the Send coroutine so callers can yield on it; onResult receives
        // the response.
        yield return Send(() => new GetUnreadCountResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => { client.send_GetUnreadCount(new GetUnreadCountRequest {AccessToken = accessToken}); }, client => client.recv_GetUnreadCount(), onResult);
    }

    public static System.Collections.IEnumerator GetIds(string accessToken, int offset, long count, System.Action<GetIdsResponse> onResult)
    {
        yield return Send(() => new GetIdsResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => { client.send_GetIds(new GetIdsRequest {AccessToken = accessToken, Count = count, Offset = offset}); }, client => client.recv_GetIds(), onResult);
    }

    public static System.Collections.IEnumerator MarkAsRead(string accessToken, string messageId, System.Action<MarkAsReadResponse> onResult)
    {
        yield return Send(() => new MarkAsReadResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => { client.send_MarkAsRead(new MarkAsReadRequest {AccessToken = accessToken, MessageId = messageId}); }, client => client.recv_MarkAsRead(), onResult);
    }

    public static System.Collections.IEnumerator Remove(string accessToken, string messageId, System.Action<RemoveResponse> onResult)
    {
        yield return Send(() => new RemoveResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => { client.send_Remove(new RemoveRequest {AccessToken = accessToken, MessageId = messageId}); }, client => client.recv_Remove(), onResult);
    }

    public static System.Collections.IEnumerator GetMessageFull(string accessToken, string messageId, System.Action<GetMessageFullResponse> onResult)
    {
        yield return Send(() => new GetMessageFullResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => { client.send_GetMessageFull(new GetMessageFullRequest {AccessToken = accessToken, MessageId = messageId}); }, client => client.recv_GetMessageFull(), onResult);
    }

    public static System.Collections.IEnumerator SendTo(string accessToken, List<string> reciversUserIds, string header, string message, System.Action<SendToResponse> onResult)
    {
        var messages = CreateMessageToList(reciversUserIds, header, message);
        yield return Send(() => new SendToResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => { client.send_SendTo(new SendToRequest {AccessToken = accessToken, MessageToList = messages}); }, client => client.recv_SendTo(), onResult);
    }

    #endregion
}
