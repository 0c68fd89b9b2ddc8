using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Assets.Scripts.Network.JcMailService.Extensions;
using com.selsario.services;
using JcClasses;
using JcClasses.Threads;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using SslPolicyErrors = System.Net.Security.SslPolicyErrors;

/// <summary>
/// Blocking socket client for the mail service, meant to be run off the main thread by the worker;
/// all calls share the static address, port and timeout of the base class.
/// </summary>
public class JcMailServiceManage : JcMailServiceManageAbstract
{
    /// <summary>
    /// Fills only what is still unset, so repeated calls are cheap and an address set beforehand is
    /// kept; the port is replaced only together with the address.
    /// </summary>
    public static void Init()
    {
        if (_X509Certificate == null)
        {
            _X509Certificate = new X509Certificate2(System.Convert.FromBase64String(JcMailServiceSettings.GetRSAB64PublicKey()));
        }

        if (string.IsNullOrEmpty(serverAddress))
        {
            serverAddress = JcMailServiceSettings.ProductionServerUrl;
            serverPort = JcMailServiceSettings.ProductionServerPort;
        }
    }

    /// <summary>
    /// Every call opens a fresh socket and closes it afterwards. On failure the caller gets the
    /// initResponse object, so the result is never null, only marked Fail.
    /// </summary>
    private static TResponse Send<TResponse>(System.Func<TResponse> initResponse, System.Action<TResponse, SocketException> setSocketException, System.Func<MailService.Client, TResponse> sendFunction)
    {
        var response = initResponse.Invoke();
        // The timeout is in milliseconds, so the default is 15 seconds.
        TTransport transport = new TSocket(serverAddress, serverPort, timeOut);
        try
        {
            using (var protocol = new TBinaryProtocol(transport))
            {
                var client = new MailService.Client(protocol);
                // The client wraps the protocol before the transport opens; a failure to connect
                // lands in the catch with the default response intact.
                transport.Open();
                response = sendFunction.Invoke(client);
            }
        }
        catch (SocketException exception)
        {
            // Only socket errors refine the result; any other exception leaves it as Fail.
            setSocketException.Invoke(response, exception);
            Debug.LogError(exception);
        }
        catch (System.Exception exception)
        {
            Debug.LogError(exception);
        }
        finally
        {
            // Runs on both success and failure.
            transport.Close();
        }

        return response;
    }

    public static GetUnreadCountResponse GetUnreadedCount(string accessToken)
    {
        return Send(() => new GetUnreadCountResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => client.GetUnreadCount(new GetUnreadCountRequest {AccessToken = accessToken}));
    }

    public static GetIdsResponse GetIds(string accessToken, int offset, long count)
    {
        return Send(() => new GetIdsResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => client.GetIds(new GetIdsRequest {AccessToken = accessToken, Count = count, Offset = offset}));
    }

    public static MarkAsReadResponse MarkAsRead(string accessToken, string messageId)
    {
        return Send(() => new MarkAsReadResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => client.MarkAsRead(new MarkAsReadRequest {AccessToken = accessToken, MessageId = messageId}));
    }

    public static RemoveResponse Remove(string accessToken, string messageId)
    {
        return Send(() => new RemoveResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => client.Remove(new RemoveRequest {AccessToken = accessToken, MessageId = messageId}));
    }

    public static GetMessageFullResponse GetMessageFull(string accessToken, string messageId)
    {
        return Send(() => new GetMessageFullResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => client.GetMessageFull(new GetMessageFullRequest {AccessToken = accessToken, MessageId = messageId}));
    }

    /// <summary>
    /// Builds one message per recipient before connecting; an empty recipient list sends an empty
    /// list.
    /// </summary>
    public static SendToResponse SendTo(string accessToken, List<string> reciversUserIds, string header, string message)
    {
        var messages = CreateMessageToList(reciversUserIds, header, message);
        return Send(() => new SendToResponse {Result = MailServiceResult.Fail}, (response, exception) => response.Result = exception.SocketErrorCode.ToMailServiceResult(), client => client.SendTo(new SendToRequest {AccessToken = accessToken, MessageToList = messages}));
    }
}

/// <summary>
/// Shared static state for the socket and HTTP clients, so whichever Init runs first sets the
/// address for both.
/// </summary>
public abstract class JcMailServiceManageAbstract
{
    protected static X509Certificate2 _X509Certificate;

    protected static X509Certificate2 X509Certificate
    {
        // Falls back to the save service key when the mail Init has not filled the field.
        get { return _X509Certificate ??= new X509Certificate2(System.Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey())); }
    }

    protected static string serverAddress;
    protected static int serverPort;
    protected static int timeOut = 15000;

    /// <summary>
    /// Certificate callback: any chain error is accepted only when the presented certificate equals
    /// the one built from the configured key.
    /// </summary>
    protected static bool AcceptSert(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
        {
            return true;
        }

        var trustedCertificate = new X509Certificate2(System.Convert.FromBase64String(JcMailServiceSettings.GetRSAB64PublicKey()));

        return trustedCertificate.Equals(certificate);
    }

    /// <summary>
    /// Id is left empty and the timestamp is local time at build time, so all copies share one
    /// stamp.
    /// </summary>
    protected static List<MessageTo> CreateMessageToList(List<string> reciversUserIds, string header, string message)
    {
        var messages = new List<MessageTo>();
        foreach (var reciversUserId in reciversUserIds)
        {
            messages.Add(
                     new MessageTo
                     {
                         MessageReciverUserName = reciversUserId,
                         Message = new com.selsario.services.Message
                             {Body = message, Header = header, Id = string.Empty, IsReaded = false, DateTimeStamp = DateTime.Now.ToUnixTimestamp()
                         }
                     }
            );
        }

        return messages;
    }
}
