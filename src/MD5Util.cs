using System;
using System.Security.Cryptography;

public static class MD5Util
{
    /// <summary>
    /// Base64 of the MD5 of the bytes; null for no bytes.
    /// </summary>
    public static string GetMD5InBase64(byte[] data)
    {
        if (data == null)
            return null;
        using (MD5 md5 = MD5.Create())
            return Convert.ToBase64String(md5.ComputeHash(data));
    }
}
