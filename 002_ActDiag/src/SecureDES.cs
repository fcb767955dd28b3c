namespace ActDiag
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Turns the text stored for the act login (master's dbo.Login) into a DES key.
    /// </summary>
    internal static class SecureDES
    {
        /// <summary>The key is the first 8 bytes of the MD5 hash of the text; length is its size in bytes.</summary>
        internal static byte[] CreateKey(string text, out int length)
        {
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
            }
            byte[] key = new byte[8];
            Array.Copy(hash, key, key.Length);
            length = key.Length;
            return key;
        }
    }

    /// <summary>
    /// Makes the password token of the act login: the key encrypted with DES under itself (key and
    /// IV), written as upper-case hex so that it can stand in a connection string.
    /// </summary>
    internal class SecureString
    {
        internal string Encrypt(byte[] key)
        {
            using (DES des = DES.Create())
            using (ICryptoTransform encryptor = des.CreateEncryptor(key, key))
            using (MemoryStream stream = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                {
                    crypto.Write(key, 0, key.Length);
                }
                return BitConverter.ToString(stream.ToArray()).Replace("-", string.Empty);
            }
        }
    }
}
