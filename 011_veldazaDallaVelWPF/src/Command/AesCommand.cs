using System;
using System.Security.Cryptography;
using System.Text;

namespace veldaza.DallaVel.WPF.Command
{
    /// <summary>
    /// The DES encryption of the saved login's password: the key's first eight UTF-8 bytes are the
    /// key and the IV, and the cipher text is Base64.
    /// </summary>
    public static class AesCommand
    {
        public static string EncryptDES(string text, string key)
        {
            using (var des = Create(key))
            using (ICryptoTransform encryptor = des.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string DecryptDES(string text, string key)
        {
            using (var des = Create(key))
            using (ICryptoTransform decryptor = des.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static DESCryptoServiceProvider Create(string key)
        {
            byte[] bytes = new byte[8];
            Array.Copy(Encoding.UTF8.GetBytes(key), bytes, Math.Min(8, Encoding.UTF8.GetByteCount(key)));
            return new DESCryptoServiceProvider { Key = bytes, IV = bytes };
        }
    }
}
