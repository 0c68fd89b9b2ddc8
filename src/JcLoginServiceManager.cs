/*
 * Sends login-service requests over a Thrift binary protocol, sharing one socket, protocol and
 * client as static state across calls. Init loads the certificate and, when no server address is
 * set, the production address, port and client version; InitSocket needs those values, so Init
 * must run first. Each request builds or reuses the connection and sends passwords only as the
 * salted hash from ComputeHash. Its LoginResult defaults to Fail. Any exception calls Disconnect,
 * which clears all three objects so the next request reconnects; socket errors are also mapped to
 * a LoginServiceResult.
 */
using System;
using System.Net.Sockets;

using UnityEngine;

using com.selsario.services;
using System.Security.Cryptography.X509Certificates;

public class JcLoginServiceManager : JcLoginServiceManagerAbstract
{
    /// <summary>
    /// Null until InitSocket runs; Disconnect sets it back to null.
    /// </summary>
    private static Thrift.Transport.TSocket _socket;
    public static void Init()
    {                
        if (JcLoginServiceManagerAbstract._X509Certificate == null)
            JcLoginServiceManagerAbstract._X509Certificate = 
                new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
        if(string.IsNullOrEmpty(JcLoginServiceManagerAbstract.serverAddress))
        {
            JcLoginServiceManagerAbstract.serverAddress = JcLoginServiceSettings.ProductionServerUrl;
            JcLoginServiceManagerAbstract.serverPort = JcLoginServiceSettings.ProductionServerPort;
            JcLoginServiceManagerAbstract.clientVersion = JcLoginServiceSettings.ProductionClientVersion;
        }
    }
    /// <summary>
    /// Выполняет логин пользователя по логину и паролю переданными в метод
    /// </summary>
    public static LoginServiceResponse Login(string username, string password)
    {        
        // FailResponse builds a new object on each read, so the catch block below edits only this
        // call's response.
        var response = FailResponse;
        try
        {            
            var socket = InitSocket();
            var protocol = InitProtocol(socket);
            var client = InitClient(protocol);
            response = client.Login(username, ComputeHash(password), clientVersion);
        }
        catch(SocketException e)
        {     
            // Only LoginResult changes; the rest of the response keeps FailResponse's defaults.
            response.LoginResult = e.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(e);
        }
        catch(Exception e)
        {            
            Disconnect();
            Debug.LogError(e);
        }
        return response;
    }
    /// <summary>
    /// Сменить пароль или логин. Пароль и логин должны быть зарезервированны заранее через ReserveUserName
    /// </summary>
    public static LoginServiceResponse ChangeUserNameOrPassword(string newLogin, string newPassword, string lastPasswod, string nickName, string accessToken)
    {
        var newPasswordHash = ComputeHash(newPassword);
        var lastPasswordHash = ComputeHash(lastPasswod);
        var response = FailResponse;
        try
        {
            // Reuses the client from an earlier request instead of building a connection.
            response = _client.ChangeUserNameOrPassword(newLogin, newPasswordHash, lastPasswordHash, nickName, accessToken);
        }
        catch (SocketException e)
        {
            response.LoginResult = e.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(e);
        }
        catch (Exception e)
        {
            Disconnect();
            Debug.LogError(e);
        }
        return response;
    }
    /// <summary>
    /// Регистрация нового пользоваеля по логину и паролю переданным в метод
    /// </summary>
    public static LoginServiceResponse Registration(string userName, string password, string nickName)
    {
        var md5Password = ComputeHash(password);
        var response = FailResponse;
        try
        {
            var socket = InitSocket();
            var protocol = InitProtocol(socket);
            var client = InitClient(protocol);
        
            // Locking the shared client serializes this request with others that lock the same
            // object, such as PingV2.
            lock (client)
            {
                response = client.Registration(userName, md5Password, clientVersion, nickName);
            }
        }
        catch (SocketException e)
        {
            response.LoginResult = e.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(e);
        }
        catch (Exception e)
        {
            Disconnect();
            Debug.LogError(e);
        }
        return response;
    }

    public static LoginServiceResponse ReserveUserName(string userName, string password)
    {
        var md5Password = ComputeHash(password);
        var response = FailResponse;
        try
        {
            var socket = InitSocket();
            var protocol = InitProtocol(socket);
            var client = InitClient(protocol);
        
            lock (client)
            {
                response = client.ReserveUserName(userName, md5Password);
            }
        }
        catch (SocketException e)
        {
            response.LoginResult = e.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(e);
        }
        catch (Exception e)
        {
            Disconnect();
            Debug.LogError(e);
        }
        return response;
    }
    public static LoginServiceResponse ReleaseUserName(string userName, string password)
    {
        var md5Password = ComputeHash(password);
        var response = FailResponse;
        try
        {
            var socket = InitSocket();
            var protocol = InitProtocol(socket);
            var client = InitClient(protocol);

            lock (client)
            {
                response = client.ReleaseUserName(userName, md5Password);
            }
        }
        catch (SocketException e)
        {
            response.LoginResult = e.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(e);
        }
        catch (Exception e)
        {
            Disconnect();
            Debug.LogError(e);
        }
        return response;
    }

    /// <summary>
    /// Returns null, not a Fail response, when the ping throws.
    /// </summary>
    public static PingResponse PingV2()
    {
        PingResponse response = null;
        try
        {
            lock (_client)
            {
                response = _client.PingV2();
            }
        }
        catch (Exception e)
        {
            Disconnect();
            Debug.LogError(e);
        }
        return response;
    }

    /// <summary>
    /// Built once with the 15000 millisecond timeout; building does not open the socket, and
    /// InitProtocol opens it.
    /// </summary>
    public static Thrift.Transport.TSocket InitSocket()
    {
        if (_socket == null)
            _socket = new Thrift.Transport.TSocket(serverAddress, serverPort, timeOut);
        return _socket;
    }
	
    private static Thrift.Protocol.TProtocol InitProtocol(Thrift.Transport.TTransport transport)
    {
        // The socket is opened only when the protocol is first built, and both are reused until
        // Disconnect clears them.
        if (_protocol == null)
        {
			_protocol = new Thrift.Protocol.TBinaryProtocol(transport);
            _socket.Open ();
        }
		return _protocol;
    }

    /// <summary>
    /// Closes the socket, then disposes the socket, protocol and client, nulling each so the next
    /// request rebuilds all three.
    /// </summary>
    public static void Disconnect()
    {
		if (_socket != null) {
			_socket.Close ();
			_socket.Dispose ();
			_socket = null;
		}
		if (_protocol != null) {
			_protocol.Dispose ();
			_protocol = null;
		}
		if (_client != null) {
			_client.Dispose ();
			_client = null;
		}
    }
}
