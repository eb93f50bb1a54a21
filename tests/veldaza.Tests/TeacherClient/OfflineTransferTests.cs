using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using veldaza.DallaVel.WPF;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.View.TransMission;
using veldaza.Tests.Communication;
using veldaza.Transmission;
using Xunit;
using Globals = veldaza.DallaVel.WPF.Globals;

namespace veldaza.Tests.TeacherClient
{
    /// <summary>
    /// The offline transfer of downloaded resources (011's ExportDownloadResWindow and
    /// ImportDownloadResWindow, opened from the finished downloads): the export copies the files with
    /// the finished list and the code file of this machine and user; the import on another machine
    /// needs the same user and the device licence, which the platform stand-in never grants, so the
    /// tests end at that gate.
    /// </summary>
    [Collection("Platform")]
    public class OfflineTransferTests : TeacherClientTests
    {
        static void Click(object window, string handler)
        {
            window.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { null, null });
        }

        static void Set(object window, string property, object value)
        {
            window.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, value);
        }

        [Fact]
        public void TheExportWritesTheFinishedListAndTheCodeFileAndTheImportRefusesAnotherUsersExport()
        {
            ExportThenImport(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ExportThenImport(string dir)
        {
            TeacherClientFixture.GrantClient(true);
            CommanddOtherFuntion.Login(PlatformFixture.Teacher, PlatformFixture.TeacherPassword);
            Globals.AuthCode = "0123456789abcdef0123456789abcdef";
            string downloaded = Path.Combine(dir, "安全操作规程.pdf");
            File.WriteAllText(downloaded, "%PDF 安全操作规程");
            var model = new DownloadModel<object>(new TransMissionInfo(7001, "安全操作规程", downloaded, "", "pdf", false));
            DownloadPool.DownloadCompleteList.Insert(0, model);
            DownloadPool.Cache();
            string export = Directory.CreateDirectory(Path.Combine(dir, "U盘")).FullName;

            var exporter = new ExportDownloadResWindow();
            exporter.GetType().GetField("loading", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(exporter, new veldaza.UILibrary.Controls.Loading.ConttrolAngleLoading());
            exporter.GetType().GetField("tBlockMessage", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(exporter, new System.Windows.Controls.TextBlock());
            Set(exporter, "selectPath", export);
            Click(exporter, "btnExport_Click");

            Until(() => File.Exists(Path.Combine(export, "AuthCode")));
            Assert.Equal("%PDF 安全操作规程", File.ReadAllText(Path.Combine(export, "安全操作规程.pdf")));
            var list = (ObservableCollection<DownloadModel<object>>)ssk.Serializer.Binary.BinaryDeserialize(File.ReadAllBytes(Path.Combine(export, "downloadcompletelist")));
            DownloadModel<object> exported = list.Single(m => m.Id == 7001);
            Assert.Equal(export + "\\安全操作规程.pdf", exported.LocalPath);
            Assert.Equal(Globals.AuthCode + "÷teacher01", ssk.Serializer.Binary.BinaryDeserialize(File.ReadAllBytes(Path.Combine(export, "AuthCode"))));

            // Imported on a machine where another user is logged in: the export's user is not the one here.
            string target = Directory.CreateDirectory(Path.Combine(dir, "导入")).FullName;
            var importer = (ImportDownloadResWindow)FormatterServices.GetUninitializedObject(typeof(ImportDownloadResWindow));
            Set(importer, "sourcePath", export);
            Set(importer, "ejiaoDestPath", target);
            int finished = DownloadPool.DownloadCompleteList.Count;
            File.WriteAllBytes(Path.Combine(export, "AuthCode"), ssk.Serializer.Binary.BinarySerialize("fedcba9876543210fedcba9876543210÷teacher02"));
            lock (TeacherClientFixture.Messages)
                TeacherClientFixture.Messages.Clear();
            Click(importer, "btnImport_Click");

            // The same user's export, on a machine without the device licence.
            File.WriteAllBytes(Path.Combine(export, "AuthCode"), ssk.Serializer.Binary.BinarySerialize("fedcba9876543210fedcba9876543210÷teacher01"));
            Globals.AuthValid = false;
            Click(importer, "btnImport_Click");

            Assert.Equal(new[] { "用户不匹配，请用同一用户导入导出", "该电脑未授权，请先去授权在进行操作" }, TeacherClientFixture.Messages);
            Assert.Empty(Directory.GetFileSystemEntries(target));
            Assert.Equal(finished, DownloadPool.DownloadCompleteList.Count);
        }
    }
}
