/*
 * Holds the connection state shared by both save-service managers. Certificate, address, port and
 * timeout are static fields of this base class, so every subclass reads and writes the same
 * values. It also offers a lazily built certificate and a certificate-validation callback.
 */
using System.Security.Cryptography;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Net.Security;

public abstract class JcSaveServiceManagerAbstract
{
	protected static X509Certificate2 _X509Certificate;
	protected static string serverAddress;
	protected static int serverPort;
    /// <summary>
    /// Timeout handed to every TSocket the socket manager opens.
    /// </summary>
    protected static int timeOut = 3000;

    protected static X509Certificate2 X509Certificate
    {
        get
        {
            if (_X509Certificate == null)
            {
                _X509Certificate = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
            }
            return _X509Certificate;
        }
    }

    /// <summary>
    /// Returns true when validation reports no policy error. Otherwise it accepts only a
    /// certificate equal to one rebuilt from the key in settings, and rebuilds that certificate on
    /// every call.
    /// </summary>
    protected static bool AcceptSert(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
        {
            return true;
        }

        var trustedCertificate = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));

        return trustedCertificate.Equals(certificate);
    }
}
