/*
 * Holds the shared state for the login-service manager: the socket timeout, the cached protocol,
 * client and certificate, the server address, port and client version, salted password hashing,
 * and a certificate-validation callback.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Thrift.Protocol;
using Thrift.Transport;
using com.selsario.services;

public class JcLoginServiceManagerAbstract
{
    protected const string MD5Salt = "<HASH_SALT>";    
    /// <summary>
    /// Timeout in milliseconds, passed to the TSocket.
    /// </summary>
    protected static int timeOut = 15000;
    protected static TProtocol _protocol;
    protected static LoginService.Client _client;
    protected static X509Certificate2 _X509Certificate;
    private static X509Certificate2 X509Certificate
    {
        get
        {
            if (_X509Certificate == null)            
                _X509Certificate = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
            return _X509Certificate;
        }
    }
    /// <summary>
    /// Returns a new object on each read, so callers can change it without affecting one another.
    /// </summary>
    protected static LoginServiceResponse FailResponse { get { return new LoginServiceResponse{LoginResult = LoginServiceResult.Fail}; } }

    protected static string serverAddress;
    protected static int serverPort;
    protected static long clientVersion;
    
    public static string ComputeHash(string value)
    {
        return JcSaveServiceHashWithSalt.ComputeHash(value, MD5Salt);
    }
    /// <summary>
    /// Accepts a certificate with no policy errors. Otherwise it accepts only a certificate equal
    /// to one rebuilt from the configured Base64 public key.
    /// </summary>
    protected static bool AcceptSert(object sender,  X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;

        var cert = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
        return cert.Equals(certificate);
    }
    /// <summary>
    /// Created on the first call from the given protocol. Later calls ignore the argument and
    /// return the cached client until Disconnect clears it.
    /// </summary>
    protected static LoginService.Client InitClient(TProtocol protocol)
    {
        if (_client == null)
            _client = new LoginService.Client(protocol);
        return _client;
    }
}
