/*
 * Calls the same save service over HTTP with Thrift's JSON protocol, as Unity coroutines. Init
 * fills the shared certificate and address from settings. Each call writes the request with send_,
 * yields while the transport's SendData delivers it, and reads the reply with recv_ only if the
 * transport reports no error. The outcome goes to the onResult callback instead of a return value,
 * and stays Fail when the request errors.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;
using System.Collections.Generic;
using com.selsario.services;
using Thrift.Transport;
using Thrift.Protocol;
using System.Collections;

public class JcSaveServiceManagerHTTP : JcSaveServiceManagerAbstract
{
	public static void Init()
	{
		if (_X509Certificate == null)
		{
			_X509Certificate = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
		}
		if (string.IsNullOrEmpty(serverAddress))
		{
            // Only the HTTP url is set here and serverPort is left as is. Because the address
            // field is shared with the socket manager, it is set only while still empty.
            serverAddress = JcSaveServiceSettings.ProductionServerHTTPUrl;
        }
	}

	public static IEnumerator PushSaveData(byte[] saveData, string accessToken, Action<SaveServiceResult> onResult)
	{
		// Stays Fail unless the lambda passed to ProcessSocketResponseData runs recv_.
		SaveServiceResult result = SaveServiceResult.Fail;

        TWebGLUnityHttpClient transport = new TWebGLUnityHttpClient(serverAddress);

        using (TJSONProtocol protocol = new TJSONProtocol(transport))
        {
            var client = new SaveService.Client(protocol);
            transport.Open();

            client.send_PushSaveData(saveData, accessToken);
            // The coroutine waits here until the enumerator returned by SendData finishes; only
            // then is a response available for recv_.
            yield return transport.SendData();

            // On a transport error the lambda never runs, the error is logged and result keeps
            // Fail.
            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => result = client.recv_PushSaveData());

            transport.Close();
        }
        // Runs after Close and after the using block disposes the protocol, so the callback always
        // comes last.
        onResult.SafetyInvoke(result);
    }

	public static IEnumerator PullSaveData(string accessToken, Action<PullSaveResponse> onResult)
	{
		// Pre-set to Fail; a successful recv_ replaces the whole object with the server's
		// response.
		var result = new PullSaveResponse
		{
			Result = SaveServiceResult.Fail
		};

        TWebGLUnityHttpClient transport = new TWebGLUnityHttpClient( serverAddress);

        using (TJSONProtocol protocol = new TJSONProtocol(transport))
        {
            var client = new SaveService.Client(protocol);
            transport.Open();

            client.send_PullSaveData(accessToken);
            yield return transport.SendData();

            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => result = client.recv_PullSaveData());

            transport.Close();
        }

        onResult.SafetyInvoke(result);
    }

	public static IEnumerator GetMD5lastSave(string accessToken, Action<GetMD5Response> onResult)
	{
		var result = new GetMD5Response
		{
			Result = SaveServiceResult.Fail
		};

        TWebGLUnityHttpClient transport = new TWebGLUnityHttpClient(serverAddress);

        using (TJSONProtocol protocol = new TJSONProtocol(transport))
        {
            var client = new SaveService.Client(protocol);
            transport.Open();

            client.send_GetMD5LastSave(accessToken);
            yield return transport.SendData();

            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => result = client.recv_GetMD5LastSave());

            transport.Close();
        }

        onResult.SafetyInvoke(result);
    }
}
