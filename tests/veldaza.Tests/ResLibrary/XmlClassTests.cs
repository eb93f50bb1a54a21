/*
 * Tests the history of opened resources and the generic serializer. Before each test,
 * Globals.historyXml is pointed at a file inside a new temporary folder whose Cache subfolder does
 * not exist yet, and the shared Globals.initdata.listFileModel is emptied. Dispose empties the
 * list again, restores the saved path and deletes the folder. The first test adds two paths, reads
 * them back and deletes one. The second serializes one FileModel in three ways and compares each
 * copy with it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using veldaza.ResLibrary;
using veldaza.ResLibrary.Environment;
using Xunit;

namespace veldaza.Tests.ResLibrary
{
    /// <summary>The list of opened resources (XmlClass) and the serializers of the library.</summary>
    public class XmlClassTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// Captured before the constructor replaces Globals.historyXml, so Dispose can put the
        /// shared static back for later tests.
        /// </summary>
        readonly string history = Globals.historyXml;

        public XmlClassTests()
        {
            // In a cache folder not made yet, as on a new machine.
            Globals.historyXml = Path.Combine(dir, "Cache", "History.dat");
            // The static list is shared across tests, so it is emptied here and each test starts
            // with no entries left by an earlier one.
            Globals.initdata.listFileModel.Clear();
        }

        public void Dispose()
        {
            Globals.initdata.listFileModel.Clear();
            Globals.historyXml = history;
            Directory.Delete(dir, true);
        }

        [Fact]
        public void AnOpenedResourceIsKeptInTheHistoryUntilItIsDeleted()
        {
            Assert.True(XmlClass.AddXml(@"D:\课件\发动机拆装.jgr"));
            Assert.True(XmlClass.AddXml(@"D:\课件\数控车床.jgr"));

            var loaded = XmlClass.GetLocalVirtual();
            // Each entry's name is the file name taken from its path, in the order the paths were
            // added.
            Assert.Equal(new[] { "发动机拆装.jgr", "数控车床.jgr" }, loaded.Select(f => f.name));
            Assert.Equal(@"D:\课件\数控车床.jgr", loaded[1].filePath);
            // With two entries, only the one added last carries Action_Res.
            Assert.Equal(new[] { false, true }, loaded.Select(f => f.Action_Res));

            // DelXml takes the entry's name, not its full path.
            Assert.True(XmlClass.DelXml("发动机拆装.jgr"));
            Assert.Equal(new[] { "数控车床.jgr" }, XmlClass.GetLocalVirtual().Select(f => f.name));
        }

        [Fact]
        public void SerializeHelperRoundTripsByBinarySoapAndXml()
        {
            var model = new FileModel { name = "发动机拆装.jgr", filePath = @"D:\课件\发动机拆装.jgr", Exists = true, Order = 3 };

            // Three round trips: bytes through SerializeObject and DeserializeBytes, a string
            // through SerializeObjectToString and DeserializeString, and XML through XmlObject and
            // ObjectXml.
            byte[] bytes = SerializeHelper<FileModel>.SerializeObject(model);
            var binary = (FileModel)SerializeHelper<FileModel>.DeserializeBytes(bytes, 0, bytes.Length);
            var soap = (FileModel)SerializeHelper<FileModel>.DeserializeString(SerializeHelper<FileModel>.SerializeObjectToString(model), Encoding.UTF8);
            var xml = (FileModel)SerializeHelper<FileModel>.ObjectXml(SerializeHelper<FileModel>.XmlObject(model), typeof(FileModel), Encoding.UTF8);

            // The copies are compared field by field, including the non-string Exists and Order
            // values.
            foreach (FileModel copy in new[] { binary, soap, xml })
            {
                Assert.Equal(model.name, copy.name);
                Assert.Equal(model.filePath, copy.filePath);
                Assert.True(copy.Exists);
                Assert.Equal(3, copy.Order);
            }
        }
    }
}
