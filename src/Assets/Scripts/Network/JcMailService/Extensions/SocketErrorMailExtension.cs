using System.Net.Sockets;
using com.selsario.services;

namespace Assets.Scripts.Network.JcMailService.Extensions
{
    /// <summary>
    /// Maps socket errors to mail results as the save and login services do.
    /// </summary>
    public static class SocketErrorMailExtension
    {
        public static MailServiceResult ToMailServiceResult(this SocketError socketError)
        {
            switch (socketError)
            {
                case SocketError.NotConnected:
                case SocketError.TimedOut:
                case SocketError.ConnectionRefused:
                case SocketError.OperationAborted:
                    return MailServiceResult.ConnectionError;
                default:
                    return MailServiceResult.Fail;
            }
        }
    }
}
