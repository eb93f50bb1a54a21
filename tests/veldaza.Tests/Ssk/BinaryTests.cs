using System.IO;
using ssk.Serializer;
using veldaza.DallaVel.Model.WebModel;
using Xunit;

namespace veldaza.Tests.Ssk
{
    public class BinaryTests
    {
        [Fact]
        public void ModelRoundTripsThroughAFileAndTheStreamsAreClosed()
        {
            string path = Path.GetTempFileName();
            try
            {
                var major = new VECMajorModel { Id = 12, Name = "机械制造", ParentId = 3, EnterpriseId = 7, IsDel = true, UpdateTime = 636000000000000000 };

                // Written and read the way the login settings are: the callers hand the stream on
                // and never close it.
                new FileStream(path, FileMode.Create, FileAccess.ReadWrite).BinarySerialize(major);
                var fromStream = Binary.BinaryDeserialize<VECMajorModel>(new FileStream(path, FileMode.Open, FileAccess.ReadWrite));
                var fromBytes = File.ReadAllBytes(path).BinaryDeserialize<VECMajorModel>();
                var asObject = Binary.BinaryDeserialize(Binary.BinarySerialize(major)) as VECMajorModel;

                foreach (var copy in new[] { fromStream, fromBytes, asObject })
                {
                    Assert.NotSame(major, copy);
                    Assert.Equal(12, copy.Id);
                    Assert.Equal("机械制造", copy.Name);
                    Assert.Equal(3, copy.ParentId);
                    Assert.Equal(7, copy.EnterpriseId);
                    Assert.True(copy.IsDel);
                    Assert.Equal(636000000000000000, copy.UpdateTime);
                }
                // Both streams were closed, so the file opens again with no sharing.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
