using System;
using System.IO;
using System.Linq;
using System.Text;
using veldaza.ResPlayer.Model;
using Security = veldaza.ResLibrary.Control.Security;

namespace veldaza.ResPlayer.Control
{
    /// <summary>
    /// The player's SouceLoad: the resource library's (016), whose trailers, keys, head sniffing and
    /// transform it takes, with what the player reads besides. It knows pictures, PDF and zip files
    /// too, and in the newer format (a 32-byte key before the BUFFER_NE / BUFFER_ND trailer) it decrypts
    /// a file under this machine's key (NEW_SECURITY), or while it is a trial of this machine (the key is
    /// the machine's first 23 bytes, "@" and the stamp that ControlPlayer.Play checks first) under that
    /// key; a file that carries another machine's key is refused (AuthFlag 2) and stays encrypted.
    /// </summary>
    public class SouceLoad : veldaza.ResLibrary.Control.SouceLoad
    {
        /// <summary>Whether the PDF played may be printed: only a resource authorised on this machine.</summary>
        public static bool pdfIsPrint = true;

        /// <summary>The heads of the kinds that 016 does not sniff, each left in clear.</summary>
        static readonly Tuple<byte[], MediaType>[] Heads =
        {
            Tuple.Create(Encoding.ASCII.GetBytes("%PDF"), MediaType.Pdf),
            Tuple.Create(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, MediaType.Picture),
            Tuple.Create(new byte[] { 0xFF, 0xD8, 0xFF }, MediaType.Picture),
            Tuple.Create(Encoding.ASCII.GetBytes("BM"), MediaType.Picture),
            Tuple.Create(Encoding.ASCII.GetBytes("PK"), MediaType.Other)
        };

        /// <summary>
        /// The kind of a .jgr or .zip file; decrypts it in place where its key allows (AuthFlag 0 already
        /// clear, 1 decrypted, 2 another machine's, 3 damaged).
        /// </summary>
        public static new Source GetType(string _path)
        {
            var s = new Source();
            var extension = System.IO.Path.GetExtension(_path);
            if (extension == ".jgr" || extension == ".zip")
            {
                try
                {
                    byte[] buffer;
                    int len;
                    s.Stype = Head(_path, out buffer, out len);
                    byte[] trailer = Read(fs.Length - 8, 8);
                    if (trailer.SequenceEqual(BUFFER_NE) || trailer.SequenceEqual(BUFFER_ND))
                    {
                        byte[] key = Read(fs.Length - 40, 32);
                        pdfIsPrint = key.SequenceEqual(NEW_SECURITY);
                        if (!pdfIsPrint && !(key[23] == '@' && key.Take(23).SequenceEqual(NEW_SECURITY.Take(23))))
                        {
                            AuthFlag = 2;
                        }
                        else if (trailer.SequenceEqual(BUFFER_ND))
                        {
                            AuthFlag = 0;
                        }
                        else
                        {
                            Transform(len, key, false);
                            fs.Position = fs.Length - 8;
                            fs.Write(BUFFER_ND, 0, 8);
                            AuthFlag = 1;
                        }
                    }
                    else
                    {
                        // The older format (BUFFER_E / BUFFER_D) as 016 reads it; anything else stays 3.
                        pdfIsPrint = false;
                        AuthFlag = 3;
                        DecryptPPT(buffer, len);
                    }
                }
                catch (Exception ex)
                {
                    AuthFlag = 3;
                    Common.SaveLog(ex.Message + "\r\n" + ex.StackTrace);
                }
                Abrot();
            }
            return s;
        }

        /// <summary>
        /// Encrypts again a file that GetType left in clear: the newer format under the key it carries,
        /// back to BUFFER_NE; any other file as the resource library does (016, the older format).
        /// </summary>
        public static new void Encrypt(string str)
        {
            var extension = System.IO.Path.GetExtension(str ?? "");
            if ((extension != ".jgr" && extension != ".zip") || !File.Exists(str))
                return;
            try
            {
                byte[] buffer;
                int len;
                Head(str, out buffer, out len);
                if (len > 0 && Read(fs.Length - 8, 8).SequenceEqual(BUFFER_ND))
                {
                    Transform(len, Read(fs.Length - 40, 32), true);
                    fs.Position = fs.Length - 8;
                    fs.Write(BUFFER_NE, 0, 8);
                    Abrot();
                    return;
                }
            }
            catch (Exception ex)
            {
                Common.SaveLog(ex.Message + "\r\n" + ex.StackTrace);
            }
            Abrot();
            veldaza.ResLibrary.Control.SouceLoad.Encrypt(str);
        }

        /// <summary>
        /// Opens the file (fs) and sniffs its head: 016's kinds (Flash, Unity, MP4), then the others; len
        /// is the length of the head that stays in clear, -1 for none.
        /// </summary>
        static MediaType Head(string path, out byte[] buffer, out int len)
        {
            var source = Get_R_Len(path);
            buffer = source.Buffer;
            len = source.Len;
            if (len > 0)
                return (MediaType)(int)source.Stype;
            foreach (var head in Heads)
            {
                if (buffer.Take(head.Item1.Length).SequenceEqual(head.Item1))
                {
                    len = head.Item1.Length;
                    return head.Item2;
                }
            }
            return MediaType.Null;
        }

        static byte[] Read(long position, int count)
        {
            var bytes = new byte[count];
            fs.Position = position;
            fs.Read(bytes, 0, count);
            return bytes;
        }

        /// <summary>Turns the 1 KB after the clear head of fs under key, in the newer format's stream.</summary>
        static void Transform(int len, byte[] key, bool encrypt)
        {
            int count = (int)Math.Min(1024, fs.Length - 40 - len);
            var security = new Security(key);
            byte[] block = Read(len, count);
            block = encrypt ? security.Encrypt256(block, count) : security.Decrypt256(block, count);
            fs.Position = len;
            fs.Write(block, 0, count);
        }
    }
}
