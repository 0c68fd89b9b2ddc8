/*
 * Calls the save service over a plain Thrift socket with the binary protocol, using one blocking
 * connection per call. Init must run first so the shared certificate, address and port are filled
 * from JcSaveServiceSettings. Each call opens a TSocket to that address, sends one request, closes
 * the socket and returns the server's answer. Failures never throw: socket errors are mapped to a
 * SaveServiceResult by ToSaveServiceResult, and other exceptions are logged and leave a Fail
 * result. JcSaveServiceWorker runs these blocking calls on the thread pool.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;
using com.selsario.services;
using Thrift.Transport;
using Thrift.Protocol;

public class JcSaveServiceManager : JcSaveServiceManagerAbstract
{
    public static void Init()
    {
        // The certificate is built once from the base64 key in settings and kept in the static
        // field it shares with the HTTP manager.
        if (_X509Certificate == null)
        {
            _X509Certificate = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
        }
        // Address and port are filled only while no address is set, so an address already stored
        // in the shared base field is kept as it is.
        if (string.IsNullOrEmpty(serverAddress))
        {
            serverAddress = JcSaveServiceSettings.ProductionServerUrl;
            serverPort = JcSaveServiceSettings.ProductionServerPort;
        }
    }

    public static SaveServiceResult PushSaveData(byte[] saveData, string accessToken)
    {
        SaveServiceResult result = SaveServiceResult.Fail;
        try
        {
            // timeOut comes from the base class, 3000 unless changed, and is handed to TSocket
            // together with the shared address and port.
            TTransport tSocket = new TSocket(serverAddress, serverPort, timeOut);

            using (TBinaryProtocol binaryProtocol = new TBinaryProtocol(tSocket))
            {
                var client = new SaveService.Client(binaryProtocol);
                // If Open or the call throws, Close is skipped and control jumps to a catch block
                // with result still Fail.
                tSocket.Open();
                result = client.PushSaveData(saveData, accessToken);
                tSocket.Close();
            }
        }
        catch (SocketException e)
        {
            result = e.SocketErrorCode.ToSaveServiceResult();
            UnityEngine.Debug.LogError(e);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }
        return result;
    }

    public static PullSaveResponse PullSaveData(string accessToken)
    {
        // Pre-set to Fail so the failure paths only change Result; a successful call replaces the
        // whole object with the server's response.
        var result = new PullSaveResponse
        {
            Result = SaveServiceResult.Fail
        };
        try
        {
            TTransport tSocket = new TSocket(serverAddress, serverPort, timeOut);


            using (TBinaryProtocol binaryProtocol = new TBinaryProtocol(tSocket))
            {
                var client = new SaveService.Client(binaryProtocol);
                tSocket.Open();
                result = client.PullSaveData(accessToken);
                tSocket.Close();
            }
        }
        catch (SocketException e)
        {
            // Only the Result field of the pre-built object is changed; its other members keep
            // their defaults.
            result.Result = e.SocketErrorCode.ToSaveServiceResult();
            UnityEngine.Debug.LogError(e);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }
        return result;
    }

    public static GetMD5Response GetMD5lastSave(string accessToken)
    {
        var result = new GetMD5Response
        {
            Result = SaveServiceResult.Fail
        };
        try
        {
            TTransport tSocket = new TSocket(serverAddress, serverPort, timeOut);

            using (TBinaryProtocol binaryProtocol = new TBinaryProtocol(tSocket))
            {
                var client = new SaveService.Client(binaryProtocol);
                tSocket.Open();
                result = client.GetMD5LastSave(accessToken);
                tSocket.Close();
            }
        }
        catch (SocketException e)
        {
            result.Result = e.SocketErrorCode.ToSaveServiceResult();
            UnityEngine.Debug.LogError(e);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }
        return result;
    }
}
