/*
 * Encrypts or decrypts a byte block for a given length, returning bytes.
 */
namespace veldaza.ResLibrary.Interface
{
    public interface ISecurity
    {
        byte[] Decrypt(byte[] block, int len);
        byte[] Encrypt(byte[] block, int len);
    }
}
