using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace veldaza.Tests.Ssk
{
    public class ZipHelperTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "ssk-zip-" + Guid.NewGuid().ToString("N"));

        public ZipHelperTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "src", "images"));
            File.WriteAllBytes(Path.Combine(root, "src", "index"), new byte[] { 0, 1, 2, 255 });
            File.WriteAllText(Path.Combine(root, "src", "images", "图1.png"), "png");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        void AssertUnzipped(string dir)
        {
            Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(Path.Combine(dir, "index")));
            Assert.Equal("png", File.ReadAllText(Path.Combine(dir, "images", "图1.png")));
        }

        [Fact]
        public void FolderZipsAndUnzipsReplacingOldFiles()
        {
            string zip = Path.Combine(root, "task.jgt");
            ZipHelper.ZipFileDirectory(Path.Combine(root, "src"), zip);

            // As the exercise editor loads a file: no password, overwrite.
            string target = Path.Combine(root, "out");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "index"), "old");
            new ZipHelper().UnZip(zip, target, "", true);

            AssertUnzipped(target);
        }

        [Fact]
        public void EncryptedZipUnzipsWithItsPassword()
        {
            string zip = Path.Combine(root, "locked.zip");
            new FastZip { Password = "p@ss" }.CreateZip(zip, Path.Combine(root, "src"), true, null);

            string target = Path.Combine(root, "out");
            new ZipHelper().UnZip(zip, target, "p@ss", true);

            AssertUnzipped(target);
            Assert.ThrowsAny<Exception>(() => new ZipHelper().UnZip(zip, Path.Combine(root, "bad"), "wrong", true));
        }
    }
}
