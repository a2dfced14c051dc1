/*
 * Encrypts and decrypts strings with AES, using a key and IV derived from a password and a fixed
 * salt through Rfc2898DeriveBytes. Text is UTF-16 bytes in both directions and the ciphertext is
 * Base64. Decrypt reverses Encrypt only when it gets the same password, because both methods
 * derive the material identically.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QUALARA.Common.Util
{
    public static class PasswordEncryptionHelper
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        public static string Encrypt(string clearText, string encryptionKey)
        {
            var clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (var encryptor = Aes.Create())
            {
                // If no AES implementation is returned, the input comes back unchanged.
                if (encryptor == null)
                    return clearText;

                var pdb = new Rfc2898DeriveBytes(encryptionKey, Salt);
                // The first 32 bytes from the derivation become the key and the next 16 become the
                // IV. Decrypt must draw them in this same order to get matching values.
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing flushes the final padded block into ms; ToArray is only read
                        // after that.
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        public static string Decrypt(string cipherText, string encryptionKey)
        {
            // Input that is not valid Base64 throws FormatException here, before any decryption.
            var cipherBytes = Convert.FromBase64String(cipherText);
            using (var encryptor = Aes.Create())
            {
                if (encryptor == null)
                    return cipherText;

                var pdb = new Rfc2898DeriveBytes(encryptionKey, Salt);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    // The bytes are decoded as UTF-16 to match Encrypt; a different encoding would
                    // garble the result.
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }
    }
}
