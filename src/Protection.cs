using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

/// <summary>
/// Encryption for the support channel: ids go RSA-encrypted with the service's public key, and a
/// solution comes back AES-CBC encrypted with a key made for the session.
/// </summary>
public class Protection
{
    public class ProtectionInfo
    {
        public byte[] aes_sec_key;
        public byte[] IV;
    }

    private static Protection _instance;

    public static Protection Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Protection();
            return _instance;
        }
    }

    private RSA publicKey;

    public byte[] Encrypt(string value)
    {
        if (publicKey == null)
            publicKey = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey())).GetRSAPublicKey();
        return publicKey.Encrypt(Encoding.UTF8.GetBytes(value), RSAEncryptionPadding.Pkcs1);
    }

    public ProtectionInfo GenerateSessionAes()
    {
        using (Aes aes = Aes.Create())
        {
            return new ProtectionInfo { aes_sec_key = aes.Key, IV = aes.IV };
        }
    }

    public static byte[] Decrypt(ProtectionInfo protection, byte[] data)
    {
        using (Aes aes = Aes.Create())
        using (ICryptoTransform decryptor = aes.CreateDecryptor(protection.aes_sec_key, protection.IV))
        {
            return decryptor.TransformFinalBlock(data, 0, data.Length);
        }
    }
}
