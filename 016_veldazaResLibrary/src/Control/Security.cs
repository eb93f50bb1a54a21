using System;
using System.Security.Cryptography;
using veldaza.ResLibrary.Interface;

namespace veldaza.ResLibrary.Control
{
    /// <summary>
    /// The keyed transform SouceLoad applies in place to the first bytes of a resource: the first
    /// len bytes of the block are XORed with a keystream drawn from the key (HMAC-SHA256 of a block
    /// counter), so the block keeps its length and the same key turns it back. Encrypt256 and
    /// Decrypt256 (the newer format, keyed by the 32-byte device code) draw another stream.
    /// </summary>
    [Serializable]
    public class Security : ISecurity
    {
        private readonly byte[] key;

        public Security(byte[] key)
        {
            this.key = key;
        }

        public byte[] Encrypt(byte[] block, int len)
        {
            return Transform(block, len, 0);
        }

        public byte[] Decrypt(byte[] block, int len)
        {
            return Transform(block, len, 0);
        }

        public byte[] Encrypt256(byte[] block, int len)
        {
            return Transform(block, len, 1);
        }

        public byte[] Decrypt256(byte[] block, int len)
        {
            return Transform(block, len, 1);
        }

        private byte[] Transform(byte[] block, int len, byte stream)
        {
            byte[] result = (byte[])block.Clone();
            using (var hmac = new HMACSHA256(key))
            {
                for (int offset = 0; offset < len; offset += 32)
                {
                    byte[] counter = BitConverter.GetBytes(offset / 32);
                    byte[] pad = hmac.ComputeHash(new byte[] { stream, counter[0], counter[1], counter[2], counter[3] });
                    for (int i = 0; i < pad.Length && offset + i < len; i++)
                        result[offset + i] ^= pad[i];
                }
            }
            return result;
        }
    }
}
