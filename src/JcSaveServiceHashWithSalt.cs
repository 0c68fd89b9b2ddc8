/*
 * Builds a salted MD5 digest of a string and returns it as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class JcSaveServiceHashWithSalt
{
    public static string ComputeHash(string plainText, string salt)
    {
        // Both strings become UTF-16 big-endian bytes, two per character, so a 3-character salt
        // adds 6 bytes, and a null argument makes GetBytes throw.
        var plainTextBytes = Encoding.BigEndianUnicode.GetBytes(plainText);
        var saltBytes = Encoding.BigEndianUnicode.GetBytes(salt);

        byte[] plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

        for (int i = 0; i < plainTextBytes.Length; i++)
        {
            plainTextWithSaltBytes[i] = plainTextBytes[i];
        }
        for (int i = 0; i < saltBytes.Length; i++)
        {
            plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];
        }
        var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

        var hashBytes = md5.ComputeHash(plainTextWithSaltBytes);

        // The raw salt follows the 16-byte hash in the output. A 3-character salt gives 22 bytes,
        // which encode to 32 Base64 characters.
        byte[] hashWithSaltBytes = new byte[hashBytes.Length + saltBytes.Length];

        for (int i = 0; i < hashBytes.Length; i++)
            hashWithSaltBytes[i] = hashBytes[i];

        for (int i = 0; i < saltBytes.Length; i++)
            hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];

        return Convert.ToBase64String(hashWithSaltBytes);
    }
}
