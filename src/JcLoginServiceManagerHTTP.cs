using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using com.selsario.services;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Utils = Thrift.Utilities.Utils;

public class JcLoginServiceManagerHTTP : JcLoginServiceManagerAbstract
{
    private static TWebGLUnityHttpClient _socket;

    public static void Init()
    {
        if (_X509Certificate == null) _X509Certificate = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));

        if (string.IsNullOrEmpty(serverAddress))
        {
            #if GK_DEBUG_SERVER_TARGET
                serverAddress = JcLoginServiceSettings.DevelopServerHTTPUrl;
                clientVersion = (int)JcLoginServiceSettings.DevelopClientVersion;
            #else       
                serverAddress = JcLoginServiceSettings.ProductionServerHTTPUrl;
                clientVersion = JcLoginServiceSettings.ProductionClientVersion;
            #endif
        }
    }

    public static IEnumerator Login(string username, string password, Action<LoginServiceResponse> onResult)
    {
        LoginServiceResponse response = FailResponse;
        TWebGLUnityHttpClient transport = InitSocket();
        TProtocol protocol = InitProtocol(transport);
        LoginService.Client client = InitClient(protocol);
        client.send_Login(username, ComputeHash(password), clientVersion);
        yield return transport.SendData();

        JcTWebGLHTTPUtil.ProcessSocketResponseData(_socket, () => { response = client.recv_Login(); },Disconnect);
        onResult.SafetyInvoke(response);
    }

    public static IEnumerator ChangeUserNameOrPassword(string newLogin, string newPassword,string lastPasswod, string nickName, string accessToken,Action<LoginServiceResponse> onResult)
    {
        string md5PasswordNew = ComputeHash(newPassword);
        string md5PasswordLast = ComputeHash(lastPasswod);
        LoginServiceResponse response = FailResponse;

        _client.send_ChangeUserNameOrPassword(newLogin, md5PasswordNew, md5PasswordLast, nickName, accessToken);
        yield return _socket.SendData();
        JcTWebGLHTTPUtil.ProcessSocketResponseData(_socket, () => { response = _client.recv_ChangeUserNameOrPassword(); },Disconnect);
        onResult.SafetyInvoke(response);
    }

    public static IEnumerator Registration(string userName, string password, string nickName,
            Action<LoginServiceResponse> onResult)
    {
        string md5Password = ComputeHash(password);
        LoginServiceResponse response = FailResponse;
        TWebGLUnityHttpClient transport = InitSocket();
        TProtocol protocol = InitProtocol(transport);
        LoginService.Client client = InitClient(protocol);
        client.send_Registration(userName, md5Password, clientVersion, nickName);
        yield return _socket.SendData();
        JcTWebGLHTTPUtil.ProcessSocketResponseData(_socket, () => { response = client.recv_Registration(); }, Disconnect);
        onResult.SafetyInvoke(response);
    }


    public static IEnumerator ReserveUserName(string userName, string password, Action<LoginServiceResponse> onResult)
    {
        string md5Password = ComputeHash(password);
        LoginServiceResponse response = FailResponse;
        TWebGLUnityHttpClient transport = InitSocket();
        TProtocol protocol = InitProtocol(transport);
        LoginService.Client client = InitClient(protocol);
        client.send_ReserveUserName(userName, md5Password);
        yield return _socket.SendData();
        JcTWebGLHTTPUtil.ProcessSocketResponseData(_socket, () => { response = client.recv_ReserveUserName(); }, Disconnect);
        onResult.SafetyInvoke(response);
    }

    public static IEnumerator ReleaseUserName(string userName, string password, Action<LoginServiceResponse> onResult)
    {
        string md5Password = ComputeHash(password);
        LoginServiceResponse response = FailResponse;
        TWebGLUnityHttpClient transport = InitSocket();
        TProtocol protocol = InitProtocol(transport);
        LoginService.Client client = InitClient(protocol);
        client.send_ReleaseUserName(userName, md5Password);
        yield return _socket.SendData();
        JcTWebGLHTTPUtil.ProcessSocketResponseData(_socket, () => { response = client.recv_ReleaseUserName(); },Disconnect);
        onResult.SafetyInvoke(response);
    }

    public static IEnumerator Ping(string accessToken, Action<bool> onResult)
    {
        bool response = false;
        lock (_client)
        {
            JcLoginServiceManagerAbstract._client.send_PingHTTP(accessToken);
            yield return _socket.SendData();
        }

        JcTWebGLHTTPUtil.ProcessSocketResponseData(_socket, () => { response = JcLoginServiceManagerAbstract._client.recv_PingHTTP(); }, Disconnect);
        onResult.SafetyInvoke(response);
    }

    public static IEnumerator PingV2(string accessToken, Action<PingResponse> onResult)
    {
        PingResponse response = null;
        lock (_client)
        {
            JcLoginServiceManagerAbstract._client.send_PingHTTPV2(accessToken);
            yield return _socket.SendData();
        }

        JcTWebGLHTTPUtil.ProcessSocketResponseData(_socket, () => { response = JcLoginServiceManagerAbstract._client.recv_PingHTTPV2(); }, Disconnect);
        onResult.SafetyInvoke(response);
    }

    public static TWebGLUnityHttpClient InitSocket()
    {
        if (_socket == null)
        {
            _socket = new TWebGLUnityHttpClient(serverAddress);
        }
        return _socket;
    }

    private static TProtocol InitProtocol(TTransport transport)
    {
        if (_protocol == null)
        {
            _protocol = new TJSONProtocol(transport);
            _socket.Open();
        }
        return _protocol;
    }

    public static void Disconnect()
    {
        if (_socket != null)
        {
            _socket.Close();
            _socket.Dispose();
            _socket = null;
        }
        if (_protocol != null)
        {
            _protocol.Dispose();
            _protocol = null;
        }
        if (_client != null)
        {
            _client.Dispose();
            _client = null;
        }
    }
}
