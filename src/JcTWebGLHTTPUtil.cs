/*
 * Chooses which callback runs after a Thrift HTTP request, based on the transport's Error text. A
 * non-empty error is logged and sent to the optional onFailSend; otherwise onSuccessSend runs.
 */
using System;
using Thrift.Transport;
using UnityEngine;

public static class JcTWebGLHTTPUtil
{
    public static void ProcessSocketResponseData(TWebGLUnityHttpClient socket, Action onSuccessSend, Action onFailSend = null)
    {
        if (!string.IsNullOrEmpty(socket.Error))
        {
            Debug.LogError(socket.Error);
            onFailSend.SafetyInvoke();
        }
        else
        {
            onSuccessSend.SafetyInvoke();
        }
    }
}
