using ObjectPersistence;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Helpers
{
    /// <summary>
    /// Returns true only when both inputs give the same hex string, compared ignoring case.
    /// </summary>
    public static bool CompareMd5Hash(byte[] input1, byte[] input2)
    {
        MD5 md5Hash = MD5.Create();
        string hash = GetMd5Hash(md5Hash, input1);

        return VerifyMd5Hash(md5Hash, input2,hash);
    }

 

    public static string GetMd5Hash(MD5 md5Hash, byte[] input)
    {
        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the input data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < input.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, e.g. 0x0A becomes "0a".
            sBuilder.Append(input[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    // Verify a hash against a string.
    public static bool VerifyMd5Hash(MD5 md5Hash, byte[] input, string hash)
    {
        string hashOfInput = GetMd5Hash(md5Hash, input);

        // Create a StringComparer an compare the hashes.
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        // Ordinal, case-insensitive comparison, so "AB" matches "ab".
        if (0 == comparer.Compare(hashOfInput, hash))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Writes the texture as PNG to path/name.png and returns only the file name, not the full
    /// path.
    /// </summary>
    public static string SaveEncryptedTexture(Texture texture, string path)
    {
        string textureName = texture.name + ".png";
        string pathFile = path + "/" + textureName;

        // The texture must be a Texture2D. Any other type casts to null and this call throws.
        byte[] byteArray = (texture as Texture2D).EncodeToPNG();

        bool useEncryption = true;

        if (useEncryption)
        {
            Encryption.SaveEncryptedBinaryFile(pathFile, byteArray);
        }

        return textureName;
    }
}
