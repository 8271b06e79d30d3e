/*
 * Encrypts strings and files with DES using a fixed key and IV. A string is encoded as UTF-16,
 * encrypted and returned as Base64, and Decrypt reverses those steps. The file streams put GZip
 * over a CryptoStream over the file, so data is compressed before it is encrypted on write, and
 * decrypted before it is decompressed on read. Both stream methods also post a shortened path to
 * App.Loading.Status.
 */
using System;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace EltaRo.Security
{
    public static class SecurityUtil
    {
        static byte[] key = Encoding.ASCII.GetBytes("KEY_HERE");
        static byte[] iv = Encoding.ASCII.GetBytes("IV__HERE");
        public static string Crypt(this string text)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(text);

            return Convert.ToBase64String(getAlgorithm().CreateEncryptor().TransformFinalBlock(clearBytes, 0, clearBytes.Length));
        }

        public static string Decrypt(this string text)
        {
            byte[] encBytes = Convert.FromBase64String(text);

            byte[] clearBytes = getAlgorithm().CreateDecryptor().TransformFinalBlock(encBytes, 0, encBytes.Length);

            return Encoding.Unicode.GetString(clearBytes);
        }

        static SymmetricAlgorithm getAlgorithm()
        {
            // Built fresh on every call from the static key and IV, so every transform starts from
            // the same IV.
            return new DESCryptoServiceProvider() { Key = key, IV = iv };
        }
        public static System.IO.Stream CreateEncryptStream(string path)
        {
            string name = path;
            // Only the last 30 characters go into the status text; for example, a 45-character
            // path is shown from its 16th character on.
            if (name.Length > 30) { name = name.Substring(name.Length - 30); }
            App.Loading.Status = "Encrypting "+ name;

            // Disposing the returned stream flushes the compressor and then closes the crypto
            // stream, which writes the final padded block, and then the file. The caller must
            // dispose it for the file to be complete.
            return new GZipStream(
                new CryptoStream(
                        System.IO.File.Create(path),
                        getAlgorithm().CreateEncryptor(),
                        CryptoStreamMode.Write),
                    CompressionMode.Compress);
        }

        public static System.IO.Stream CreateDecryptStream(string path)
        {
            string name = path;
            if (name.Length > 30) { name = name.Substring(name.Length - 30); }

            App.Loading.Status = "Decrypting " + name;

            // Unwraps in the reverse order of CreateEncryptStream, so it only reads files written
            // that way.
            return new GZipStream(new CryptoStream(
                System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read),
                getAlgorithm().CreateDecryptor(),
                CryptoStreamMode.Read), 
                CompressionMode.Decompress);
        }
    }
}
