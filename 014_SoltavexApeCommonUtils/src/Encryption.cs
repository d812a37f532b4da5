/*
 * AES string encryption and decryption that gives the same results as AesOperation: the key is the
 * UTF-8 bytes of a string, the IV is a fixed 16-byte array, and ciphertext is passed as Base64.
 * Licensing uses this class to protect its license file, so changing the algorithm or the IV makes
 * files saved earlier unreadable.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Soltavex.Ape.CommonUtils
{
    public static class Encryption
    {
        public static string EncryptString(string key, string plainText)
        {
            // DecryptString builds an identical IV, and decryption depends on the two matching.
            byte[] iv = new byte[16];
            byte[] array;

            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using MemoryStream memoryStream = new();
                using CryptoStream cryptoStream = new(memoryStream, encryptor, CryptoStreamMode.Write);
                // Disposing the writer closes the CryptoStream, which writes the final padded
                // block before memoryStream is read.
                using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                {
                    streamWriter.Write(plainText);
                    
                }
                array = memoryStream.ToArray();
            }
            return Convert.ToBase64String(array);
        }

        public static string DecryptString(string key, string cipherText)
        {
            byte[] iv = new byte[16];
            // Non-Base64 input throws FormatException. A mismatched key usually throws
            // CryptographicException during ReadToEnd.
            byte[] buffer = Convert.FromBase64String(cipherText);

            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using (MemoryStream memoryStream = new(buffer))
                using (CryptoStream cryptoStream = new(memoryStream, decryptor, CryptoStreamMode.Read))
                using (StreamReader streamReader = new(cryptoStream))
                {
                    // Decodes with UTF-8, the encoding that StreamWriter used to write.
                    return streamReader.ReadToEnd();
                }
            }
        }

    }
}
