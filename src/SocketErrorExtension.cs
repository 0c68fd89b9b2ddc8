using System.Net.Sockets;
using com.selsario.services;

/// <summary>
/// Maps socket errors to service results: connection problems become ConnectionError so callers can
/// retry, everything else is Fail.
/// </summary>
public static class SocketErrorExtension
{
    public static SaveServiceResult ToSaveServiceResult(this SocketError socketError)
    {
        switch (socketError)
        {
            // These four codes mean the server could not be reached or the request was cut off.
            case SocketError.NotConnected:
            case SocketError.TimedOut:
            case SocketError.ConnectionRefused:
            case SocketError.OperationAborted:
                return SaveServiceResult.ConnectionError;
            default:
                return SaveServiceResult.Fail;
        }
    }

    public static LoginServiceResult ToLoginServiceResult(this SocketError socketError)
    {
        switch (socketError)
        {
            case SocketError.NotConnected:
            case SocketError.TimedOut:
            case SocketError.ConnectionRefused:
            case SocketError.OperationAborted:
                return LoginServiceResult.ConnectionError;
            default:
                return LoginServiceResult.Fail;
        }
    }
}
