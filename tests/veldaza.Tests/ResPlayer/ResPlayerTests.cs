/*
 * Tests the resource player's registration, its package encryption and decryption through
 * SouceLoad, the unzip of an HTML5 package and the print layout. A package is written as content,
 * then a key, then the BUFFER_ND trailer. The tests then call SouceLoad.Encrypt and
 * SouceLoad.GetType and read the static AuthFlag and pdfIsPrint that GetType leaves behind. Each
 * test gets its own temporary folder. Dispose deletes that folder and the two per-user registry
 * keys that App.Regist writes. PrintPage drives PrintService through reflection and renders onto a
 * bitmap, which the tests inspect pixel by pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Microsoft.Win32;
using veldaza.ResPlayer;
using veldaza.ResPlayer.Command;
using veldaza.ResPlayer.Control;
using veldaza.ResPlayer.Model;
using veldaza.ResPlayer.Player;
using Xunit;

namespace veldaza.Tests.ResPlayer
{
    /// <summary>
    /// The resource player (017): its start, the packages it decrypts (SouceLoad), the unzip that finds
    /// an HTML5 page (ControlPlayer.ZIP_u) and the print layout (PrintService). ControlPlayer.Play
    /// itself does not run under Mono: it begins with Dispatcher.Invoke, which Mono's WindowsBase does
    /// not implement.
    /// </summary>
    [Collection("Evaluate")]
    public class ResPlayerTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public ResPlayerTests()
        {
            // Runs before each test, ahead of any call into SouceLoad.
            App.SetAuthCode();
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
            // Passing false means a key that was never created, in every test except the
            // registration one, is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\veldaza.ResPlayer", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\.jgr", false);
        }

        /// <summary>
        /// Builds 5000 bytes: a header chosen by kind, followed by pseudo-random filler. The seed
        /// is kind.Length (5 for video, 7 for picture, 3 for pdf), so each kind gives the same
        /// bytes on every run. Any kind other than video or picture gets the third header.
        /// </summary>
        static byte[] Content(string kind)
        {
            byte[] head = kind == "video" ? new byte[] { 0, 0, 0, 0x20 }.Concat(Encoding.ASCII.GetBytes("ftypisom\0\0\x02\0isomiso2avc1mp41")).ToArray()
                : kind == "picture" ? new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }
                : Encoding.ASCII.GetBytes("%PDF-1.4\n");
            var data = new byte[5000];
            new Random(kind.Length).NextBytes(data);
            // The header overwrites the start of the random bytes, so GetType can recognize the
            // kind from the first bytes of the file.
            head.CopyTo(data, 0);
            return data;
        }

        /// <summary>A package as the player leaves it after playing: the file, the key it is bound to, BUFFER_ND.</summary>
        string Package(string name, byte[] content, byte[] key)
        {
            string path = Path.Combine(dir, name);
            // The file layout is the content, then the key bytes, then SouceLoad.BUFFER_ND at the
            // very end.
            File.WriteAllBytes(path, content.Concat(key).Concat(SouceLoad.BUFFER_ND).ToArray());
            return path;
        }

        [Fact]
        public void TheStartRegistersThePlayerAndTakesThisMachinesCode()
        {
            // Regist writes the file association under the current user's Classes key.
            App.Regist();

            using (RegistryKey command = Registry.CurrentUser.OpenSubKey(@"Software\Classes\veldaza.ResPlayer\shell\open\Command"))
                Assert.Equal("\"" + typeof(App).Assembly.Location + "\" \"%1\"", command.GetValue(""));
            using (RegistryKey jgr = Registry.CurrentUser.OpenSubKey(@"Software\Classes\.jgr"))
                Assert.Equal("veldaza.ResPlayer", jgr.GetValue(""));
            // No ResPlayerAuthorize subkey is written by Regist.
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Classes\veldaza.ResPlayer\ResPlayerAuthorize"));
            // The machine code is 32 uppercase hexadecimal characters.
            Assert.Matches("^[0-9A-F]{32}$", veldaza.ResLibrary.Globals.AuthCode);
            Assert.Equal(Encoding.Default.GetBytes(veldaza.ResLibrary.Globals.AuthCode), SouceLoad.NEW_SECURITY);
        }

        [Theory]
        [InlineData("video", MediaType.Video)]
        [InlineData("picture", MediaType.Picture)]
        [InlineData("pdf", MediaType.Pdf)]
        public void AJgrEncryptedForThisMachineIsDecryptedAndEncryptedAgain(string kind, MediaType type)
        {
            // The key bound into this package is this machine's own code.
            string path = Package("lesson.jgr", Content(kind), SouceLoad.NEW_SECURITY);
            byte[] clear = File.ReadAllBytes(path);

            SouceLoad.Encrypt(path);
            byte[] encrypted = File.ReadAllBytes(path);
            // Encrypt changes the bytes near the start but leaves the middle of the file as it
            // was.
            Assert.NotEqual(clear.Skip(40).Take(900), encrypted.Skip(40).Take(900));
            Assert.Equal(clear.Skip(1100).Take(3000), encrypted.Skip(1100).Take(3000));
            // From eight bytes before the original end, the encrypted file holds exactly
            // BUFFER_NE, the marker that replaces BUFFER_ND.
            Assert.Equal(SouceLoad.BUFFER_NE, encrypted.Skip(clear.Length - 8));

            // GetType on a package bound to this machine reports its media type, sets AuthFlag to
            // 1 and allows PDF printing. It also writes the file back in its clear form, which the
            // next assertion checks.
            Assert.Equal(type, SouceLoad.GetType(path).Stype);
            Assert.Equal(1, SouceLoad.AuthFlag);
            Assert.True(SouceLoad.pdfIsPrint);
            Assert.Equal(clear, File.ReadAllBytes(path));

            // Encrypting the clear file again yields the same bytes as the first time, so the
            // encryption does not vary between runs.
            SouceLoad.Encrypt(path);
            Assert.Equal(encrypted, File.ReadAllBytes(path));
        }

        [Fact]
        public void AnHtml5PackageIsDecryptedAndUnzippedToItsPage()
        {
            string site = Directory.CreateDirectory(Path.Combine(dir, "site")).FullName;
            File.WriteAllText(Path.Combine(site, "index.html"), "<html><body>发动机拆装</body></html>");
            File.WriteAllText(Path.Combine(site, "main.js"), string.Join(";", Enumerable.Range(0, 400)));
            // The site folder is zipped, and the zip becomes the content of a package bound to
            // this machine, which is then encrypted.
            ZipHelper.ZipFileDirectory(site, Path.Combine(dir, "site.zip"));
            string path = Package("h5.jgr", File.ReadAllBytes(Path.Combine(dir, "site.zip")), SouceLoad.NEW_SECURITY);
            SouceLoad.Encrypt(path);
            Globals.appDataPathTemp = Path.Combine(dir, "temp") + "\\";
            // ControlPlayer's constructor builds WPF controls; ZIP_u uses none of them.
            var player = (ControlPlayer)FormatterServices.GetUninitializedObject(typeof(ControlPlayer));
            // While the package is still encrypted, ZIP_u returns an empty string.
            Assert.Equal("", player.ZIP_u(path));

            // GetType decrypts the package in place and reports it as Other. After that, ZIP_u can
            // unzip it and return the path of its index page.
            Assert.Equal(MediaType.Other, SouceLoad.GetType(path).Stype);
            Assert.Equal(1, SouceLoad.AuthFlag);
            string page = player.ZIP_u(path);

            Assert.EndsWith("index.html", page);
            Assert.Equal("<html><body>发动机拆装</body></html>", File.ReadAllText(page));
        }

        [Fact]
        public void AnotherMachinesKeyOrADamagedFileIsRefusedAndATrialIsNotPrinted()
        {
            byte[] content = Content("pdf");
            // This key is 32 characters but is not this machine's code.
            string other = Package("other.jgr", content, Encoding.Default.GetBytes("0123456789ABCDEF0123456789ABCDEF"));
            SouceLoad.Encrypt(other);
            byte[] encrypted = File.ReadAllBytes(other);

            Assert.Equal(MediaType.Pdf, SouceLoad.GetType(other).Stype);
            // A key from another machine gives AuthFlag 2, and the file is left encrypted, byte
            // for byte.
            Assert.Equal(2, SouceLoad.AuthFlag);
            Assert.Equal(encrypted, File.ReadAllBytes(other));

            string damaged = Path.Combine(dir, "damaged.jgr");
            // The bare content has no key and no trailer, and GetType answers with AuthFlag 3.
            File.WriteAllBytes(damaged, content);
            SouceLoad.GetType(damaged);
            Assert.Equal(3, SouceLoad.AuthFlag);

            // A trial carries its own key: this machine's first 23 bytes, "@" and the last day it
            // plays, which Play checks first; another machine's trial is refused.
            string foreign = Package("foreign.jgr", content, Encoding.Default.GetBytes("TRIAL-KEY-OF-A-RESOURCE@20991231"));
            SouceLoad.Encrypt(foreign);
            SouceLoad.GetType(foreign);
            Assert.Equal(2, SouceLoad.AuthFlag);
            // The trial key is 23 bytes of this machine's code plus the 9 bytes "@20991231", 32
            // bytes in all, the same length as a full key.
            string trial = Package("trial.jgr", content, SouceLoad.NEW_SECURITY.Take(23).Concat(Encoding.Default.GetBytes("@20991231")).ToArray());
            SouceLoad.Encrypt(trial);
            SouceLoad.GetType(trial);
            // The trial is accepted and its content is restored, but pdfIsPrint is false, so a
            // trial PDF may not be printed.
            Assert.Equal(1, SouceLoad.AuthFlag);
            Assert.False(SouceLoad.pdfIsPrint);
            Assert.Equal(content, File.ReadAllBytes(trial).Take(content.Length));
        }

        /// <summary>
        /// Lays out one page of what StartPrint was given, on a white 850 x 1100 sheet with margins of
        /// 600 x 800 at (100, 100). StartPrint's dialog needs a screen and a printer, so the test sets
        /// what it would keep and raises the document's page as printing it would.
        /// </summary>
        static Bitmap PrintPage(string streamType, Stream stream)
        {
            var service = new PrintService();
            var fields = BindingFlags.NonPublic | BindingFlags.Instance;
            // These private fields are the ones StartPrint would set: the stream and its type.
            typeof(PrintService).GetField("streamToPrint", fields).SetValue(service, stream);
            typeof(PrintService).GetField("streamType", fields).SetValue(service, streamType);
            var document = (PrintDocument)typeof(PrintService).GetField("docToPrint", fields).GetValue(service);
            var sheet = new Bitmap(850, 1100);
            using (Graphics graphics = Graphics.FromImage(sheet))
            {
                graphics.Clear(Color.White);
                // The margin bounds are 600 x 800 at (100, 100), on an 850 x 1100 page. No page
                // settings are passed.
                var page = new PrintPageEventArgs(graphics, new Rectangle(100, 100, 600, 800), new Rectangle(0, 0, 850, 1100), null);
                // OnPrintPage is protected, so it is invoked by reflection. This raises the
                // PrintPage event that PrintService handles.
                typeof(PrintDocument).GetMethod("OnPrintPage", fields).Invoke(document, new object[] { page });
            }
            return sheet;
        }

        /// <summary>
        /// Counts as dark when all three channels are below 128, which catches black text drawn
        /// with antialiasing.
        /// </summary>
        static bool Dark(Color c) { return c.R < 128 && c.G < 128 && c.B < 128; }

        static bool Red(Color c) { return c.R > 200 && c.G < 60 && c.B < 60; }

        [Fact]
        public void PrintServiceLaysOutATextPageAndAnImagePage()
        {
            Bitmap text = PrintPage("txt", new MemoryStream(Encoding.UTF8.GetBytes("Engine 发动机")));
            // Collects every dark pixel on the sheet, so the text's top-left extent can be
            // checked.
            var inked = (from x in Enumerable.Range(0, 850) from y in Enumerable.Range(0, 1100) where Dark(text.GetPixel(x, y)) select new Point(x, y)).ToList();
            Assert.NotEmpty(inked);
            // Text stays inside the margins and begins within 20 pixels of the left margin and 40
            // pixels of the top margin.
            Assert.True(inked.Min(p => p.X) >= 100 && inked.Min(p => p.Y) >= 100);
            Assert.True(inked.Min(p => p.X) < 120 && inked.Min(p => p.Y) < 140);

            // The source image is 2000 x 1000, a 2:1 ratio.
            var picture = new Bitmap(2000, 1000);
            using (Graphics graphics = Graphics.FromImage(picture))
                graphics.Clear(Color.Red);
            var png = new MemoryStream();
            picture.Save(png, ImageFormat.Png);
            png.Position = 0;
            Bitmap image = PrintPage("image", png);

            // Wider than the margins: fitted to their width, 600 x 300 from their corner.
            Assert.True(Red(image.GetPixel(102, 102)) && Red(image.GetPixel(697, 397)));
            // The pixels just outside the fitted area are not red: x = 98 is left of the margin, x
            // = 703 is right of 100 + 600, and y = 403 is below 100 + 300.
            Assert.False(Red(image.GetPixel(98, 200)) || Red(image.GetPixel(703, 200)) || Red(image.GetPixel(400, 403)));
        }
    }
}
