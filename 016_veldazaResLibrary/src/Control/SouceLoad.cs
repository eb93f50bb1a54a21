/*
 * Detects the media type of resource files from their first 8192 bytes, then enciphers or
 * deciphers in place on disk up to 1024 bytes that follow each file's recognized head. GetLen and
 * the is* probes find how many leading bytes stay in clear: 3 for "CWS", 8 for "UnityWeb", or the
 * size of an MP4 first box. The Encrypt overloads cipher that span, and for paths they append or
 * overwrite an 8-byte trailer that records the state. Decrypt and DecryptPPT read that trailer to
 * choose a key and then rewrite it. Get and GetType open the static fs through Get_R_Len, decipher
 * through it and close it with Abrot, so overlapping calls would share one stream. DelMp4 and
 * DelMp4s settle pairs of .mp4 and .jgr siblings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using veldaza.Communication;
using veldaza.ResLibrary.Model;

namespace veldaza.ResLibrary.Control
{
    public class SouceLoad
    {
        #region 字段
        /// <summary>
        /// Set by Load and read only by Get; an empty string makes Get return an empty Source.
        /// </summary>
        public static string Path = "";
        /// <summary>
        /// Opened by Get_R_Len with read and write access and left open, so Decrypt and DecryptPPT
        /// can rewrite the same file; Abrot closes it and sets it back to null.
        /// </summary>
        public static FileStream fs = null;
        /// <summary>
        /// Eight-byte trailer markers: Encrypt(string) writes BUFFER_E, and Decrypt and DecryptPPT
        /// replace it with BUFFER_D. BUFFER_NE and BUFFER_ND are the matching pair for DecryptPPT's
        /// Decrypt256 path. Markers are compared after Encoding.Unicode decoding, so equal bytes
        /// give equal strings.
        /// </summary>
        public static byte[] BUFFER_E = new byte[] { 0, 0, 0, 0, 0, 0, 0, 1 };
        public static byte[] BUFFER_D = new byte[8];
        public static byte[] BUFFER_ND = new byte[] { 1, 1, 1, 1, 1, 1, 1, 0 };
        public static byte[] BUFFER_NE = new byte[] { 1, 1, 1, 1, 1, 1, 1, 1 };
        /// <summary>
        /// The 32-byte key for Encrypt256 when no key is passed; DecryptPPT compares it with the 32
        /// bytes before a BUFFER_NE trailer.
        /// </summary>
        public static byte[] NEW_SECURITY = new byte[32];

        /// <summary>
        /// Set only by DecryptPPT: 0 when the trailer already marks the file deciphered, 1 after it
        /// deciphers, 3 when no marker matches.
        /// </summary>
        public static int AuthFlag = 0;
        /// <summary>
        /// Lower-case brands that isMP4 looks for inside an MP4 first box.
        /// </summary>
        public static string[] s_type = { "isom", "iso2", "mp41", "mp42" };
        #endregion

        /// <summary>
        /// Only stores the path; no file is touched until Get.
        /// </summary>
        public static void Load(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Same flow as Get but for the given path. Only ".jgr" and ".zip" extensions are probed,
        /// compared case-sensitively, and other paths give a Source with default fields. Decrypt
        /// rewrites the file on disk while fs is still open, and Abrot then closes it even when an
        /// exception was swallowed.
        /// </summary>
        public static Source GetType(string _path)
        {
            var s = new Source();
            if (_path != "")
            {
                try
                {
                    var extension = System.IO.Path.GetExtension(_path);
                    
                    // Get_R_Len leaves fs open and sets Len to the head size or -1; Decrypt does
                    // nothing unless Len is above 0.
                    if (extension == ".jgr" || extension == ".zip")
                    {
                        s = Get_R_Len(_path);
                        Decrypt(s.Buffer, s.Len);
                    }
                }
                catch (Exception ex)
                {
                   
                }
            }
            // Runs whether or not the try failed, so a stream opened before an exception is still
            // released.
            Abrot();
            return s;
        }
        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <returns></returns>
        public static Source Get()
        {
            // Same as GetType, but for the stored Path. Load must have been called first;
            // otherwise Path is empty and nothing is read.
            var s = new Source();
            if (Path != "")
            {
                try
                {
                    var extension = System.IO.Path.GetExtension(Path);
                   
                    if (extension == ".jgr" || extension == ".zip")
                    {
                        s = Get_R_Len(Path);
                        Decrypt(s.Buffer, s.Len);
                    }
                }
                catch (Exception ex)
                {
                   
                }
            }
            Abrot();
            return s;
        }
        public static void Abrot()
        {
            if (fs != null)
            {
                fs.Dispose();
                fs.Close();
                fs = null;
            }
        }

        /// <summary>
        /// 获取字节流
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Source Get_R_Len(string path)
        {
            // Opens path into the shared fs, which the caller must later close with Abrot, and
            // classifies the file from its first 8192 bytes. Probes run SWF, then U3D, then MP4,
            // and the first match sets Stype and sets Len to its head size; a ZIP signature only
            // sets _boolType. With no match, Stype comes from the Globals.MediaElementType entry
            // whose Value equals the file's extension, and Len stays -1. A read or lookup failure
            // sets Len to -1. The FileStream constructor is outside the try, so a missing file
            // throws to the caller.
            var m = new Source();
            m.Path = path;
            if (path != "")
            {
                fs = new FileStream(path, FileMode.Open);
                try
                {
                    byte[] buffer = new byte[8192];
                    fs.Read(buffer, 0, buffer.Length);
                    m.Buffer = buffer;
                    // Filled by isMP4 only when it reaches its brand check.
                    int value_len;
                    int len = -1;
                    if (isZip(buffer) > 0)
                    {
                        m._boolType = true;

                    }
                    if (isSWF(buffer) > 0)
                    {
                        m.Stype = MediaType.Flash;
                        m._boolType = true;
                        len = 3;

                    }
                    else if (isU3D(buffer) > 0)
                    {
                        m.Stype = MediaType.U3d;
                        m._boolType = true;
                        len = 8;
                       
                    }
                    else if (isMP4(buffer, out value_len) > 0)
                    {
                        m.Stype = MediaType.Video;
                        m._boolType = true;
                        len = value_len;
                      
                    }
                    else
                    {
                        var fInfo = new FileInfo(path);
                        var Skey = Globals.MediaElementType.Find(model =>
                        {
                            return model.Value == fInfo.Extension;
                        });
                        m.Stype = Skey.Key;
                    }
                    // Still -1 for a ZIP or an unmatched file, so Decrypt leaves those untouched.
                    m.Len = len;
                }
                catch (Exception ex)
                {
                    m.Len = -1;
                }
            }
            return m;
        }

        /// <summary>
        /// 获取长度
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static int GetLen(byte[] buffer)
        {
            // Returns the length of the head that stays in clear. It applies the same tests as
            // isSWF and isU3D and the size check of isMP4, but skips the brand check. The buffer
            // must hold at least 8 bytes.
            byte[] value_buffer = { buffer[0], buffer[1], buffer[2] };
            if (Encoding.ASCII.GetString(value_buffer) == "CWS")
            {
                return 3;
            }

            value_buffer = new byte[] { buffer[0], buffer[1], buffer[2], buffer[3], buffer[4], buffer[5], buffer[6], buffer[7]};
            if (Encoding.ASCII.GetString(value_buffer) == "UnityWeb")
            {
                return 8;
            }

            // Reads the first four bytes as a big-endian integer: 00 00 00 20 becomes "00000020"
            // and then 32, which fits the buffer and leaves 28 bytes after the size field, more
            // than 12, so 32 is returned. Bytes with the top bit set parse as negative and yield
            // -1. A file starting with "PK" gives a value above 8192, so it also yields -1.
            value_buffer = new byte[] { buffer[0], buffer[1], buffer[2], buffer[3] };
            int value_len = Convert.ToInt32(ToHexString(value_buffer), 16);
            if (value_len > buffer.Length)
            {
                return -1;
            }
            else if (value_len > 4 && value_len - value_buffer.Length > 12)
            {
                return value_len;

            }
            return -1;
        }

        /// <summary>
        /// swf类型
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static int isSWF(byte[] buffer)
        {
            // Returns 3 when the file starts with the ASCII letters "CWS", otherwise -1.
            byte[] value_buffer = { buffer[0], buffer[1], buffer[2] };
            if (Encoding.ASCII.GetString(value_buffer) == "CWS")
            {
                return value_buffer.Length;
            }
            return -1;
        }

        /// <summary>
        /// zip类型
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static int isZip(byte[] buffer)
        {
            // Returns 2 when the file starts with "PK", otherwise -1; Get_R_Len uses this only for
            // _boolType.
            byte[] value_buffer = { buffer[0], buffer[1] };
            if (Encoding.ASCII.GetString(value_buffer) == "PK")
            {
                return value_buffer.Length;
            }
            return -1;
        }

        /// <summary>
        /// u3d类型
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static int isU3D(byte[] buffer)
        {
            // Returns 8 when the first eight bytes spell "UnityWeb", otherwise -1.
            byte[] value_buffer = { buffer[0], buffer[1], buffer[2], buffer[3], buffer[4], buffer[5], buffer[6], buffer[7]};
            if (Encoding.ASCII.GetString(value_buffer) == "UnityWeb")
            {
                return value_buffer.Length;
            }
            return -1;
        }

        /// <summary>
        /// 视频类型
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="valueLen">返回值</param>
        /// <returns>头部数据长度</returns>
        public static int isMP4(byte[] buffer,out int valueLen)
        {
            // Reads the first four bytes as a big-endian box size, skips the 12 bytes after them,
            // and searches the rest of that box, lower-cased, for any brand in s_type. The size
            // must be above 4, no larger than buffer, and leave more than 12 bytes after the size
            // field; for a 32-byte box, bytes 16 to 31 are searched. valueLen receives the size
            // whenever the search ran, even when no brand matched and -1 is returned.
            valueLen = -1; 
            byte[] value_buffer = { buffer[0], buffer[1], buffer[2], buffer[3] };
            int value_len = Convert.ToInt32(ToHexString(value_buffer), 16);
            if (value_len > 4 && value_len <= buffer.Length)
            {
                var valueLenF = value_len - value_buffer.Length;
                if (valueLenF > 12)
                {
                    int valueLenT = valueLenF - 12;
                    byte[] value_type = new byte[valueLenT];
                    for (int i = 0; i < valueLenT; i++)
                    {
                        // The offset is 4 + 12 + i, so the copy ends at value_len - 1, inside
                        // buffer because value_len <= buffer.Length.
                        value_type[i] = buffer[value_buffer.Length + 12 + i];
                    }
                    string str_value = Encoding.ASCII.GetString(value_type);
                    str_value =  str_value.ToLower();
                    bool flag = false;
                    for (int i = 0; i < s_type.Length; i++)
                    {
                       if(str_value.Contains(s_type[i])){
                           flag = true;
                           break;
                       }
                    }
                    valueLen = value_len;
                    if (!flag) return -1;
                    return value_len;
                }
                
            }
            return -1;
        }

        #region 加密/解密
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="_fs"></param>
        /// <param name="newSecurity">under NEW_SECURITY (256), whatever EncryGlobals says</param>
        /// <param name="key">with newSecurity: this key (a trial's) instead of NEW_SECURITY</param>
        public static void Encrypt(FileStream _fs, bool newSecurity = false, byte[] key = null)
        {
                // Enciphers in place up to 1024 bytes after the head of an already open stream,
                // writes no trailer, and restores the stream's position. It uses Encrypt with
                // Globals.SECURITY unless newSecurity is set or EncryGlobals reports IsEncryption;
                // in that case Encrypt256 runs with key, or with NEW_SECURITY when key is null. A
                // stream whose GetLen is -1 is left as it was.
                long valuePosition = _fs.Position;
                byte[] valueBuffer = new byte[8192];

                _fs.Position = 0;
                int valueRead = _fs.Read(valueBuffer, 0, 8192);
                int len = GetLen(valueBuffer);
                if (len != -1)
                {
                    // Example: valueRead 5000 and len 32 give count 1024, so bytes 32 to 1055 are
                    // ciphered and bytes 1056 to 4999 are written back unchanged. With valueRead
                    // 500 and len 3, count is 497 and nothing follows.
                    var valueBufferT = valueBuffer.Skip(len).ToArray();
                    // At most 1024 bytes past the head: those that the file holds.
                    int count = Math.Min(1024, valueRead - len);
                  
                    if (!newSecurity && !EncryGlobals.GetInstance().IsEncryption)
                    {
                        byte[] _value = valueBufferT.Take(count).ToArray();
                        Security _security = new Security(Globals.SECURITY);
                        _value = _security.Encrypt(_value, count);

                        _fs.Position = 0;
                        _fs.Write(valueBuffer, 0, len);
                        _fs.Write(_value, 0, _value.Length);

                        // Writes back the unciphered rest of the read, so the first valueRead
                        // bytes are rewritten in their original order.
                        _fs.Write(valueBuffer, len + count, valueRead - len - count);

                    }
                    else
                    {
                        byte[] _value = valueBufferT.Take(count).ToArray();
                        Security _security = new Security(key ?? NEW_SECURITY);
                        _value = _security.Encrypt256(_value, count);

                        _fs.Position = 0;
                        _fs.Write(valueBuffer, 0, len);
                        _fs.Write(_value, 0, _value.Length);

                        _fs.Write(valueBuffer, len + count, valueRead - len - count);

                    }

                }
                // Restores the caller's position, which the read and writes moved away from.
                _fs.Position = valuePosition;
          


        }

        /// <summary>
        /// 加密源文件
        /// </summary>
        /// <param name="str"></param>
        public static void Encrypt(string str)
        {

            // Enciphers a ".jgr" or ".zip" file on disk with Globals.SECURITY and marks it with
            // the BUFFER_E trailer. A file that already ends with BUFFER_E is skipped, so it is
            // never ciphered twice. Exceptions are logged through Common.SaveLog, and
            // FileMode.OpenOrCreate creates an empty file for a missing path.
            FileStream _fs = null;
            try
            {
                if (str != null && str != "")
                {
                    string extension = System.IO.Path.GetExtension(str);
                    if (extension == ".jgr" || extension == ".zip")
                    {
                        _fs = new FileStream(str, FileMode.OpenOrCreate);
                        long valuePosition = _fs.Position;
                        byte[] valueBuffer = new byte[8192];

                        _fs.Position = 0;
                        int valueRead = _fs.Read(valueBuffer, 0, 8192);
                        int len = GetLen(valueBuffer);
                        if (len != -1)
                        {

                            _fs.Position = _fs.Length - BUFFER_D.Length;

                            byte[] buff = new byte[8];
                            _fs.Read(buff, 0, 8);



                            String str1 = Encoding.Unicode.GetString(buff);
                            String str2 = Encoding.Unicode.GetString(BUFFER_D);

                            if (Encoding.Unicode.GetString(BUFFER_E) != str1)
                            {
                                // A BUFFER_D trailer is overwritten in place. Any other last 8
                                // bytes stay, because the read left the stream at the end, and
                                // BUFFER_E is appended after them.
                                if (str1 == str2)
                                {
                                    _fs.Position = _fs.Length - BUFFER_D.Length;
                                }
                                // The trailer is written before the head is ciphered, so the end
                                // calculation below sees the new Length.
                                _fs.Write(BUFFER_E, 0, BUFFER_E.Length);
                                // At most 1024 bytes past the head: those that the file holds before its trailer.
                                int end = (int)Math.Min(valueRead, _fs.Length - BUFFER_E.Length), count = Math.Min(1024, end - len);
                                // Example: a 500-byte file with head 3 and no marker grows to 508,
                                // giving end = min(500, 500) = 500 and count 497. A 508-byte file
                                // ending with BUFFER_D keeps length 508, and end is again 500, so
                                // the trailer is never ciphered.
                                var valueBufferT = valueBuffer.Skip(len).ToArray();
                                byte[] _value = valueBufferT.Take(count).ToArray();
                                Security _security = new Security(Globals.SECURITY);
                                _value = _security.Encrypt(_value, count);

                                _fs.Position = 0;
                                _fs.Write(valueBuffer, 0, len);
                                _fs.Write(_value, 0, _value.Length);

                                _fs.Write(valueBuffer, len + count, end - len - count);



                            }

                        }
                    
                        if (_fs != null)
                        {
                            _fs.Dispose();
                            _fs.Close();
                            _fs = null;
                        }





                    }

                }
            }
            catch (Exception ex)
            {
                Common.SaveLog(ex.StackTrace + "\t\n" + ex.Message);
            }
            finally
            {
                _fs?.Close();
            }

        }

        /// <summary>
        /// 加密源文件 并删除 MP4
        /// </summary>
        /// <param name="str"></param>
        public static void Encrypt_and_Del_MP4(string str)
        {

            // Works like Encrypt(string) but first lets DelMp4 settle the .mp4 sibling, accepts
            // any extension, and drops exceptions without logging. DelMp4 must run first because
            // it may delete or replace the file at str before it is opened.
            FileStream _fs = null;
            try
            {
                if (str != null && str != "")
                {
                   
                    DelMp4(str);

                    _fs = new FileStream(str, FileMode.OpenOrCreate);
                        long valuePosition = _fs.Position;
                        byte[] valueBuffer = new byte[8192];

                        _fs.Position = 0;
                        int valueRead = _fs.Read(valueBuffer, 0, 8192);
                        int len = GetLen(valueBuffer);
                        if (len != -1)
                        {

                            // Trailer handling matches Encrypt(string): a BUFFER_E trailer means
                            // the file is already ciphered and nothing is written.
                            _fs.Position = _fs.Length - BUFFER_D.Length;

                            byte[] buff = new byte[8];
                            _fs.Read(buff, 0, 8);



                            String str1 = Encoding.Unicode.GetString(buff);
                            String str2 = Encoding.Unicode.GetString(BUFFER_D);

                            if (Encoding.Unicode.GetString(BUFFER_E) != str1)
                            {
                                if (str1 == str2)
                                {
                                    _fs.Position = _fs.Length - BUFFER_D.Length;
                                }
                                _fs.Write(BUFFER_E, 0, BUFFER_E.Length);
                                // At most 1024 bytes past the head: those that the file holds before its trailer.
                                int end = (int)Math.Min(valueRead, _fs.Length - BUFFER_E.Length), count = Math.Min(1024, end - len);
                                var valueBufferT = valueBuffer.Skip(len).ToArray();
                                byte[] _value = valueBufferT.Take(count).ToArray();
                                Security _security = new Security(Globals.SECURITY);
                                _value = _security.Encrypt(_value, count);

                                _fs.Position = 0;
                                _fs.Write(valueBuffer, 0, len);
                                _fs.Write(_value, 0, _value.Length);

                                _fs.Write(valueBuffer, len + count, end - len - count);
                               
                            }

                        }
                    
                        if (_fs != null)
                        {
                            _fs.Dispose();
                            _fs.Close();
                            _fs = null;
                        }





                    

                }
            }
            catch (Exception)
            {
              
            }
            finally
            {
                _fs?.Close();
            }

        }

        /// <summary>
        /// 删除多余的MP4文件(无用)
        /// </summary>
        /// <param name="path"></param>
        public static void DelMp4(string path)
        {

            // For a path such as a.jgr, settles the sibling a.mp4. An empty a.jgr is deleted and
            // replaced by a.mp4, a non-empty one causes a.mp4 to be deleted, and a missing a.jgr
            // is replaced by a.mp4. Every failure is swallowed, including a path with no '.',
            // which makes Substring throw.
            try
            {
                if (path != null && path != "")
                {
                    string pathmp4 = path.Substring(0, path.LastIndexOf('.')) + ".mp4";
                    if (File.Exists(path))
                    {
                        FileInfo FI = new FileInfo(path);
                        if (FI.Length == 0)
                        {
                            File.Delete(path);
                            File.Move(pathmp4, path);
                        }
                        else
                        {
                            File.Delete(pathmp4);
                        }
                    }
                    else
                    {
                        File.Move(pathmp4, path);
                    }
                }
            }
            catch (Exception)
            {
               
            }

        }

        /// <summary>
        /// 删除多余的MP4文件
        /// </summary>
        /// <param name="str"></param>
        public static void DelMp4s(string str)
        {

            // Applies the DelMp4 rule to each .mp4 in the top level of directory str, pairing it
            // with the .jgr of the same name. One try wraps the loop, so the first failure leaves
            // the remaining files unprocessed. The extension test is case-sensitive.
            try
            {
                if (str != null && str != "")
                {
                    string[] paths = Directory.GetFiles(str);
                    for (int i = 0; i < paths.Length; i++)
                    {
                        if (System.IO.Path.GetExtension(paths[i]) == ".mp4")
                        {

                            string FloderPath = paths[i].Substring(0, paths[i].LastIndexOf('.')) + ".jgr";

                            if (File.Exists(FloderPath))
                            {
                                FileInfo FI = new FileInfo(FloderPath);
                                if (FI.Length == 0)//没写入，则把视频删除，并移动原来的文件
                                {
                                    File.Delete(FloderPath);
                                    File.Move(paths[i], FloderPath);
                                   
                                }
                                else//写入过，则把视频删除
                                {
                                    File.Delete(paths[i]);
                                }
                            }
                            else
                            {
                                File.Move(paths[i], FloderPath);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
               
            }

        }



        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static bool Decrypt(byte[] buffer,  int len)
        {
           
            // Deciphers in place, through the fs left open by Get_R_Len, the span after a head of
            // len bytes, but only when the file ends with BUFFER_E. It then replaces that trailer
            // with BUFFER_D, so a second call changes nothing. Returns true whenever len is above
            // 0 and no exception occurs, even if nothing was deciphered; returns false for len 0
            // or below, or on failure.
            try
            {
                if (len > 0)
                {
                    fs.Position = fs.Length - BUFFER_E.Length;
                    byte[] buff = new byte[8];
                    fs.Read(buff, 0, 8);

                    String str1 = Encoding.Unicode.GetString(buff);
                    String str2 = Encoding.Unicode.GetString(BUFFER_E);


                    if (str1 == str2)
                    {
                        fs.Position = fs.Length - BUFFER_E.Length;
                        // The marker is written first at the end, then the stream moves to 0 to
                        // rewrite the head and the deciphered bytes.
                        fs.Write(BUFFER_D, 0, BUFFER_D.Length);
                        
                       
                        byte[] _buffer = buffer.Skip(len).ToArray();
                        // At most 1024 bytes past the head: those that the file holds before its trailer.
                        int count = (int)Math.Min(1024, fs.Length - BUFFER_E.Length - len);
                        // For a 508-byte file with head 3, count is min(1024, 508 - 8 - 3) = 497,
                        // so the trailer is not touched.
                        Security _security = new Security(Globals.SECURITY);
                        byte[] _value = _security.Decrypt(_buffer, count);

                        fs.Position = 0;
                        fs.Write(buffer, 0, len);
                        fs.Write(_value, 0, count);

                    }
                    return true;
                }
            }
            catch (Exception)
            {
               
            }
            return false;
        }

        /// <summary>
        /// PPT解密
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static bool DecryptPPT(byte[] buffer, int len)
        {

            // Reads the 8-byte trailer of the open fs, picks one of four outcomes, and records it
            // in AuthFlag. BUFFER_D or BUFFER_ND means the file is already deciphered: nothing
            // changes and AuthFlag is 0. BUFFER_E deciphers with Globals.SECURITY and writes
            // BUFFER_D; BUFFER_NE deciphers with Decrypt256 and writes BUFFER_ND; both set
            // AuthFlag to 1. Any other trailer sets AuthFlag to 3 and returns false. Unlike
            // Decrypt, the count is always 1024.
            try
            {
                if (len > 0)
                {
                    fs.Position = fs.Length - BUFFER_E.Length;
                    byte[] buff = new byte[8];
                    fs.Read(buff, 0, 8);

                    String str1 = Encoding.Unicode.GetString(buff);
                    String str2 = Encoding.Unicode.GetString(BUFFER_E);
                    String str3 = Encoding.Unicode.GetString(BUFFER_D);
                    String strN1 = Encoding.Unicode.GetString(BUFFER_NE);
                    String strN2 = Encoding.Unicode.GetString(BUFFER_ND);

                    if (str1 == str3 || str1 == strN2)
                    {
                        AuthFlag = 0;
                        return true;
                    }
                    else if (str1 == str2)
                    {
                        fs.Position = fs.Length - BUFFER_D.Length;
                        fs.Write(BUFFER_D, 0, BUFFER_D.Length);


                        byte[] _buffer = buffer.Skip(len).ToArray();
                        Security _security = new Security(Globals.SECURITY);
                        byte[] _value = _security.Decrypt(_buffer, 1024);

                        fs.Position = 0;
                        fs.Write(buffer, 0, len);
                        fs.Write(_value, 0, 1024);
                        AuthFlag = 1;
                        return true;
                    }else if (str1 == strN1)
                    {
                        // The 32 bytes before a BUFFER_NE trailer are compared with NEW_SECURITY;
                        // when they differ, those bytes themselves become the key.
                        fs.Position = fs.Length - 32 - BUFFER_NE.Length;
                        byte[] buff1 = new byte[32];
                        fs.Read(buff1, 0, 32);

                        String str4 = Encoding.Unicode.GetString(buff1);
                        String str5 = Encoding.Unicode.GetString(NEW_SECURITY);
                        byte[] _value;
                        if (str4 == str5)
                        {
                            //  填充完整秘钥的解密
                            fs.Position = fs.Length - BUFFER_ND.Length;
                            fs.Write(BUFFER_ND, 0, BUFFER_ND.Length);

                            byte[] _buffer = buffer.Skip(len).ToArray();
                            Security _security = new Security(NEW_SECURITY);
                             _value = _security.Decrypt256(_buffer, 1024);
                            fs.Position = 0;
                            fs.Write(buffer, 0, len);
                            fs.Write(_value, 0, 1024);
                            
                        }
                        else
                        {
                            // 部分秘钥的解密
                            fs.Position = fs.Length - BUFFER_ND.Length;
                            fs.Write(BUFFER_ND, 0, BUFFER_ND.Length);

                            byte[] _buffer = buffer.Skip(len).ToArray();
                            Security _security = new Security(buff1);
                             _value = _security.Decrypt256(_buffer, 1024);
                            fs.Position = 0;
                            fs.Write(buffer, 0, len);
                            fs.Write(_value, 0, 1024);

                        }
                        AuthFlag = 1;
                        return true;
                    }
                    else
                    {
                        AuthFlag = 3;
                        return false;
                    }
                   
                }
            }
            catch (Exception)
            {

            }
            return false;
        }
        #endregion
        /// <summary>
        /// 转换16进制
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ToHexString(byte[] bytes)
        {
            // Appends two uppercase hex digits per byte, in order: {0x00, 0x00, 0x01, 0x2C} gives
            // "0000012C", which GetLen and isMP4 parse as 300. Null gives an empty string.
            string hexString = string.Empty;
            if (bytes != null)
            {
                StringBuilder strB = new StringBuilder();

                for (int i = 0; i < bytes.Length; i++)
                {
                    strB.Append(bytes[i].ToString("X2"));
                }
                hexString = strB.ToString();
            }
            return hexString;
        }
    }
}
