/*
 * Encrypts strings, byte files and XML documents with AES-CBC and an HMAC-SHA256 tag. Both keys
 * are derived from a fixed passphrase and a salt chosen by the current mode. Data written under
 * one mode reads back only under the same mode, so the mode must be set before loading or saving.
 * Encrypted data is laid out as a 16-byte IV, then the ciphertext, then a 32-byte tag over both.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace ObjectPersistence
{
    public static class Encryption
    {
        public enum eEncryptionMode
        {
            Old,
            Fixed
        }

        private const string PASSPHRASE = "HomeRunDerby.ObjectPersistence";
        private const int IV_SIZE = 16;
        private const int MAC_SIZE = 32;

        private static eEncryptionMode m_mode = eEncryptionMode.Old;
        /// <summary>
        /// One cached key per mode, indexed by the enum value; the two slots match the two modes.
        /// </summary>
        private static readonly byte[][] m_keys = new byte[2][];

        public static void SetEncryptionMode(eEncryptionMode mode)
        {
            m_mode = mode;
        }

        private static byte[] Key
        {
            get
            {
                int index = (int)m_mode;
                if (m_keys[index] == null)
                {
                    byte[] salt = Encoding.UTF8.GetBytes("CYVERA." + m_mode.ToString());
                    // PBKDF2 with SHA-256 and 20000 iterations yields 64 bytes: the first 32 are
                    // the AES key and the last 32 are the HMAC key.
                    m_keys[index] = Rfc2898DeriveBytes.Pbkdf2(PASSPHRASE, salt, 20000, HashAlgorithmName.SHA256, 64);
                }
                return m_keys[index];
            }
        }

        private static byte[] Encrypt(byte[] plain)
        {
            byte[] key = Key;
            using (Aes aes = Aes.Create())
            {
                aes.Key = key.AsSpan(0, 32).ToArray();
                // A fresh random IV is made on each call, so the same text encrypts differently
                // each time.
                aes.GenerateIV();
                // EncryptCbc pads with PKCS7 by default, so 10 bytes of text become 16 bytes of
                // ciphertext and a 64-byte result.
                byte[] cipher = aes.EncryptCbc(plain, aes.IV);
                byte[] result = new byte[IV_SIZE + cipher.Length + MAC_SIZE];
                Buffer.BlockCopy(aes.IV, 0, result, 0, IV_SIZE);
                Buffer.BlockCopy(cipher, 0, result, IV_SIZE, cipher.Length);
                // The tag covers the IV as well as the ciphertext.
                byte[] mac = HMACSHA256.HashData(key.AsSpan(32, 32), result.AsSpan(0, IV_SIZE + cipher.Length));
                Buffer.BlockCopy(mac, 0, result, IV_SIZE + cipher.Length, MAC_SIZE);
                return result;
            }
        }

        /// <summary>Throws CryptographicException when the data was not encrypted with the current mode's key or was altered.</summary>
        private static byte[] Decrypt(byte[] data)
        {
            byte[] key = Key;
            // The smallest valid input is 64 bytes, with one block between IV and tag, and the
            // ciphertext must be whole 16-byte blocks.
            if (data == null || data.Length < IV_SIZE + 16 + MAC_SIZE || (data.Length - IV_SIZE - MAC_SIZE) % 16 != 0)
            {
                throw new CryptographicException("Not an encrypted file");
            }
            int signedLength = data.Length - MAC_SIZE;
            byte[] mac = HMACSHA256.HashData(key.AsSpan(32, 32), data.AsSpan(0, signedLength));
            // The tag is compared in fixed time and checked before any decryption is attempted.
            if (!CryptographicOperations.FixedTimeEquals(mac, data.AsSpan(signedLength)))
            {
                throw new CryptographicException("Encrypted data failed its integrity check");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key.AsSpan(0, 32).ToArray();
                return aes.DecryptCbc(data.AsSpan(IV_SIZE, signedLength - IV_SIZE), data.AsSpan(0, IV_SIZE));
            }
        }

        public static string EncryptString(string text)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text)));
        }

        public static string DecryptString(string text)
        {
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(text)));
        }

        public static void SaveEncryptedBinaryFile(string path, byte[] data)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                // Creates the folder first, since File.WriteAllBytes fails when it is missing.
                Directory.CreateDirectory(directory);
            }
            File.WriteAllBytes(path, Encrypt(data));
        }

        public static byte[] DecryptAndLoadBinaryFile(string path)
        {
            return Decrypt(File.ReadAllBytes(path));
        }

        public static void EncryptAndSaveXDocument(XDocument document, string path)
        {
            // The declaration is added by hand because ToString leaves it out.
            SaveEncryptedBinaryFile(path, Encoding.UTF8.GetBytes(document.Declaration + document.ToString(SaveOptions.DisableFormatting)));
        }

        /// <summary>Null when the file is missing, not encrypted with the current mode's key, altered or not XML.</summary>
        public static XDocument DecryptAndLoadXDocument(string path)
        {
            try
            {
                return XDocument.Parse(Encoding.UTF8.GetString(DecryptAndLoadBinaryFile(path)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads plain XML with no decryption, and throws on failure instead of returning null.
        /// </summary>
        public static XDocument LoadXDocument(string path)
        {
            return XDocument.Load(path);
        }
    }
}
