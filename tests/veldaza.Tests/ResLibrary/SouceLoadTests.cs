/*
 * Checks SouceLoad's in-place encryption of resource files and GetType, which sniffs a file's type
 * and decrypts it. Make builds a file of a given kind by writing its header over seeded random
 * bytes, and Write stores it in a temporary folder that Globals.appCachePath points to during each
 * test. The facts assert the exact layout: the header kept, the next 1024 bytes changed, the rest
 * kept, and an 8-byte trailer that is BUFFER_E when encrypted and BUFFER_D when clear. They also
 * assert that repeating either step changes nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using veldaza.ResLibrary;
using veldaza.ResLibrary.Control;
using veldaza.ResLibrary.Model;
using Xunit;

namespace veldaza.Tests.ResLibrary
{
    /// <summary>
    /// The .jgr encryption of the resource library: the 1 KB after a sniffed header is transformed
    /// in place under Globals.SECURITY, and an 8-byte trailer tells the state.
    /// </summary>
    public class SouceLoadTests : IDisposable
    {
        /// <summary>
        /// The default size, larger than the 8 KB that GetType reads, according to the case notes
        /// below.
        /// </summary>
        const int Length = 12000;
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        readonly string cache = Globals.appCachePath;

        public SouceLoadTests()
        {
            Globals.appCachePath = dir;
        }

        public void Dispose()
        {
            Globals.appCachePath = cache;
            Directory.Delete(dir, true);
        }

        /// <summary>A file of the kind: its header, then random bytes.</summary>
        static byte[] Make(string kind, int length = Length)
        {
            // Only the leading bytes of the random data are replaced; any kind not named here gets
            // the mp4 header.
            byte[] head = kind == "swf" ? Encoding.ASCII.GetBytes("CWS\x0a")
                : kind == "unity" ? Encoding.ASCII.GetBytes("UnityWeb")
                : kind == "zip" ? new byte[] { 0x50, 0x4B, 3, 4 }
                : new byte[] { 0, 0, 0, 0x20 }.Concat(Encoding.ASCII.GetBytes("ftypisom\0\0\x02\0isomiso2avc1mp41")).ToArray();
            var data = new byte[length];
            // Seeded by the length of the kind's name, so each kind gets the same bytes on every
            // run.
            new Random(kind.Length).NextBytes(data);
            head.CopyTo(data, 0);
            return data;
        }

        string Write(string name, byte[] data)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        [Theory]
        [InlineData("swf", MediaType.Flash, 3, Length)]
        [InlineData("unity", MediaType.U3d, 8, Length)]
        [InlineData("mp4", MediaType.Video, 32, Length)]
        [InlineData("mp4", MediaType.Video, 32, 3000)] // shorter than the 8 KB that is read
        [InlineData("swf", MediaType.Flash, 3, 600)] // shorter than its head and the 1 KB encrypted
        public void EncryptThenGetTypeGivesTheSameBytesBack(string kind, MediaType type, int header, int length)
        {
            byte[] data = Make(kind, length);
            string path = Write("lesson.jgr", data);

            SouceLoad.Encrypt(path);
            byte[] encrypted = File.ReadAllBytes(path);
            // Encryption adds only the 8-byte trailer; for example, 12000 bytes become 12008.
            Assert.Equal(data.Length + 8, encrypted.Length);
            // The header argument is the number of leading bytes left as they were: 3 for swf, 8
            // for unity, 32 for mp4.
            Assert.Equal(data.Take(header), encrypted.Take(header));
            Assert.NotEqual(data.Skip(header).Take(1024), encrypted.Skip(header).Take(1024));
            // In the 600-byte case both sides are empty, because the Skip passes the end and Take
            // gets a negative count, which LINQ treats as zero.
            Assert.Equal(data.Skip(header + 1024), encrypted.Skip(header + 1024).Take(length - header - 1024));
            // The trailer starts right after the original length.
            Assert.Equal(SouceLoad.BUFFER_E, encrypted.Skip(length));

            Source source = SouceLoad.GetType(path);
            Assert.Equal(type, source.Stype);
            // Len is the header length that the sniffing found.
            Assert.Equal(header, source.Len);
            // Decrypting in place restores the original bytes and replaces the trailer with
            // BUFFER_D, so the file stays 8 bytes longer than the original.
            Assert.Equal(data.Concat(SouceLoad.BUFFER_D), File.ReadAllBytes(path));
        }

        [Fact]
        public void AZipIsSniffedButLeftInClear()
        {
            byte[] data = Make("zip");
            string path = Write("lesson.zip", data);

            SouceLoad.Encrypt(path);
            Source source = SouceLoad.GetType(path);

            // A zip is reported with _boolType true, Len -1 and type Other.
            Assert.True(source._boolType);
            Assert.Equal(-1, source.Len);
            Assert.Equal(MediaType.Other, source.Stype);
            // Neither call changed the zip, not even by adding a trailer.
            Assert.Equal(data, File.ReadAllBytes(path));
        }

        [Fact]
        public void TheTrailerKeepsEachStepFromRunningTwice()
        {
            // Shorter than the 8 KB read: the trailer is read with the file.
            string path = Write("lesson.jgr", Make("swf", 3000));

            SouceLoad.Encrypt(path);
            byte[] encrypted = File.ReadAllBytes(path);
            // A second Encrypt finds BUFFER_E and leaves the file as it is.
            SouceLoad.Encrypt(path);
            Assert.Equal(encrypted, File.ReadAllBytes(path));

            SouceLoad.GetType(path);
            byte[] clear = File.ReadAllBytes(path);
            // A second GetType finds BUFFER_D and does not decrypt again.
            SouceLoad.GetType(path);
            Assert.Equal(clear, File.ReadAllBytes(path));

            // The clear-state trailer is overwritten, not added to.
            SouceLoad.Encrypt(path);
            // Encrypting a clear file replaces BUFFER_D with BUFFER_E, so the bytes equal those of
            // the first encryption and the length stays 3008.
            Assert.Equal(encrypted, File.ReadAllBytes(path));
        }

        [Fact]
        public void AFileEncryptedUnderAnotherKeyDoesNotComeBack()
        {
            byte[] data = Make("swf"), key = Globals.SECURITY;
            string path = Write("lesson.jgr", data);
            SouceLoad.Encrypt(path);
            try
            {
                // A different key of the same length; finally restores the original, since the key
                // is global.
                Globals.SECURITY = Encoding.ASCII.GetBytes("another key of the same length!!");
                SouceLoad.GetType(path);
            }
            finally
            {
                Globals.SECURITY = key;
            }

            byte[] opened = File.ReadAllBytes(path);
            // GetType still marks the file clear, writing BUFFER_D after the original 12000 bytes.
            Assert.Equal(SouceLoad.BUFFER_D, opened.Skip(Length));
            // The 1024 bytes after the 3-byte swf header differ from the original, so a wrong key
            // gives altered content rather than an exception.
            Assert.NotEqual(data.Skip(3).Take(1024), opened.Skip(3).Take(1024));
        }
    }
}
