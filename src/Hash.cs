/*
 * Hashes a string with SHA-512 over its UTF-8 bytes and returns the 64-byte digest as a
 * 128-character lowercase hex string.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class Hash
{
    // http://msdn.microsoft.com/en-us/library/system.security.cryptography.sha512.aspx
    public static string ComputeHash(string plaintext)
    {
        String hash = String.Empty;

        using (SHA512 shaM = SHA512.Create())
        {
            // UTF-8 gives the same digest for the same text on every platform.
            byte[] hashBytes = shaM.ComputeHash(Encoding.UTF8.GetBytes(plaintext));
            hash = ToHexString(hashBytes);
        }

        return hash;
    }

    private static string ToHexString(Byte[] data)
    {
        StringBuilder hexBuilder = new StringBuilder(data.Length);

        foreach (var b in data)
        {
            // "x2" writes each byte as two lowercase hex digits, so 10 becomes "0a".
            hexBuilder.AppendFormat("{0:x2}", b);
        }

        return hexBuilder.ToString();
    }
}
