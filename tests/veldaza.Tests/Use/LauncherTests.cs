using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.Use;
using veldaza.Tests.Evaluate;
using Xunit;
using Globals = veldaza.DallaVel.Use.Globals;

namespace veldaza.Tests.Use
{
    /// <summary>
    /// The ink overlay's (010) app launcher: programs and shortcuts dropped on it are kept in
    /// AppItemConfig.dat and read at the next start; one dragged to the remove strip is gone from
    /// it. The overlay's window and panels are WPF: they are only named in methods that run after
    /// EvaluateFixture is in place, and made without their XAML.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));

        public LauncherTests()
        {
            new EvaluateFixture();
            Directory.CreateDirectory(Path.Combine(root, "Programs"));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [Fact]
        public void DroppedProgramsAndShortcutTargetsAreReadBackAtTheNextStart()
        {
            DropAndRestart(root);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DropAndRestart(string root)
        {
            string tool = Path.Combine(root, "Tool.exe");
            string target = Path.Combine(root, "Programs", "Paint.exe");
            string shortcut = Path.Combine(root, "画图.lnk");
            File.WriteAllText(tool, "MZ");
            File.WriteAllText(target, "MZ");
            File.WriteAllBytes(shortcut, ShellLink(target));
            File.Delete(Globals.AppItemConfigPath);

            // The start, as MainWindow's constructor reads the launcher's items: none yet.
            Globals.items = AppItemClass.GetAppItems();
            Assert.Empty(Globals.items);

            object window = FormatterServices.GetUninitializedObject(typeof(MainWindow));
            // A program, a shortcut to another, then both again: each is kept once, the shortcut by its target.
            foreach (string file in new[] { tool, shortcut, tool, target })
                Invoke(window, "grid_Drop", new DragEventArgs(file));

            var items = AppItemClass.GetAppItems();
            Assert.Equal(new[] { "Tool", "画图" }, items.Select(i => i.MyName));
            Assert.Equal(new[] { tool, target }, items.Select(i => i.AppUrl));

            // The first item dragged to the remove strip.
            object disk = FormatterServices.GetUninitializedObject(typeof(ApplicationDisk));
            typeof(ApplicationDisk).GetField("gridRadioBtn", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(disk, new Grid { DataContext = Globals.items[0] });
            typeof(ApplicationDisk).GetField("del", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(disk, new Grid());
            Invoke(disk, "del_Drop", new DragEventArgs());
            Assert.Equal(new[] { target }, AppItemClass.GetAppItems().Select(i => i.AppUrl));
        }

        static void Invoke(object target, string handler, DragEventArgs e)
        {
            target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { null, e });
        }

        /// <summary>
        /// A shortcut as the Windows shell writes one to a local file (shell link binary format):
        /// the header, then the LinkInfo with the volume and the target's local base path.
        /// </summary>
        static byte[] ShellLink(string target)
        {
            byte[] path = Encoding.Default.GetBytes(target + "\0");
            byte[] volume = { 0x11, 0, 0, 0, 3, 0, 0, 0, 0x78, 0x56, 0x34, 0x12, 0x10, 0, 0, 0, 0 };
            const int infoHeader = 0x1C;
            var link = new MemoryStream();
            var w = new BinaryWriter(link);
            w.Write(0x4C);
            w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
            w.Write(0x2 | 0x80);  // HasLinkInfo, IsUnicode
            w.Write(0x20);        // an archive file
            w.Write(new byte[24]);  // creation, access and write times
            w.Write(0);           // file size
            w.Write(0);           // icon index
            w.Write(1);           // shown normally
            w.Write(new byte[12]);  // hot key, reserved
            w.Write(infoHeader + volume.Length + path.Length + 1);
            w.Write(infoHeader);
            w.Write(1);           // VolumeIDAndLocalBasePath
            w.Write(infoHeader);  // volume
            w.Write(infoHeader + volume.Length);  // local base path
            w.Write(0);           // no network share
            w.Write(infoHeader + volume.Length + path.Length);  // empty common path suffix
            w.Write(volume);
            w.Write(path);
            w.Write((byte)0);
            w.Write(0);           // terminal block
            return link.ToArray();
        }
    }
}
