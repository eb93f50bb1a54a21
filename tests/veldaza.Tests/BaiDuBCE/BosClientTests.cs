using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Calnorex.BaiDuBCE;
using Calnorex.BaiDuBCE.Model;
using Stubs;
using Xunit;

namespace veldaza.Tests.BaiDuBCE
{
    /// <summary>
    /// The BOS stand-in on a free port, made every request's proxy: the client's endpoints are
    /// literals (bj.bcebos.com, media.bj.baidubce.com).
    /// </summary>
    public sealed class BosServerFixture : IDisposable
    {
        /// <summary>
        /// Captured when the fixture is built, so that Dispose can put back the process-wide
        /// default proxy that every later request uses.
        /// </summary>
        readonly IWebProxy saved = WebRequest.DefaultWebProxy;
        public readonly BosServer Server;

        public BosServerFixture()
        {
            // The server checks signatures with the same secret key the client signs with, so
            // requests from these tests are accepted.
            Server = Start(ConfigurationManager.AppSettings["BaiduBosSK"]);
        }

        /// <summary>Starts a stand-in with the client's access key and the given secret key, and routes requests to it.</summary>
        public static BosServer Start(string secretKey)
        {
            // Port 0 lets the OS pick a free port. The probe is stopped again so that the server
            // can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new BosServer(port, ConfigurationManager.AppSettings["BaiduBosAK"], secretKey);
            server.Start();
            // The client's hosts are fixed, so every request without a proxy of its own goes here.
            // Any test that changes this setting must restore it.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
            return server;
        }

        public void Dispose()
        {
            // Restored before the server is disposed, so no later request is sent to a closed
            // port.
            WebRequest.DefaultWebProxy = saved;
            Server.Dispose();
        }
    }

    /// <summary>
    /// One server is shared by every test in this class. xUnit builds a new instance, and so a new
    /// temp folder, for each test.
    /// </summary>
    public class BosClientTests : IClassFixture<BosServerFixture>, IDisposable
    {
        const string Bucket = "bk1";
        const int PartSize = 16 * 1024;
        readonly BosServerFixture bos;
        /// <summary>
        /// Each test gets its own random folder, which Dispose deletes with everything in it.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public BosClientTests(BosServerFixture bos)
        {
            this.bos = bos;
        }

        public void Dispose() => Directory.Delete(dir, true);

        string WriteFile(int length)
        {
            var data = new byte[length];
            // Seeding with the length makes the content repeatable: files of the same length
            // always hold the same bytes.
            new Random(length).NextBytes(data);
            string path = Path.Combine(dir, Path.GetRandomFileName());
            File.WriteAllBytes(path, data);
            return path;
        }

        static void AssertStoredAs(string path, string key)
        {
            byte[] data = File.ReadAllBytes(path);
            // Reads the whole object back as one range and compares it byte for byte.
            Assert.Equal(data, new BosClient(Bucket).GetObjectBytes(key, 0, data.Length));
        }

        /// <summary>An upload in small parts whose first run breaks off after its first part, as when the program stops.</summary>
        static FaultEventHandlerArgs BreakOffAfterFirstPart(string path, string key, out IList<BosUploadPartModel> parts)
        {
            var request = new PutMultipartObjectRequest(Bucket) { PartSize = PartSize };
            IList<BosUploadPartModel> sent = null;
            FaultEventHandlerArgs fault = null;
            request.OnUploadedPart += a =>
            {
                // A byteCount of 0 is the end-of-part notice; non-zero calls only report progress.
                // Throwing here makes the upload fault with the parts sent so far.
                if (a.byteCount == 0)
                {
                    sent = a.resultPartModelsModels;
                    throw new IOException("the program stopped");
                }
            };
            request.OnFaulted += a => fault = a;
            // The part list and the fault are only read after this call returns, once the upload
            // has ended or faulted.
            request.AsyncPutPartObject(path, key);
            parts = sent;
            return fault;
        }

        [Fact]
        public void PutObjectThenReadItsMetaAndBytesThenDeleteIt()
        {
            var client = new BosClient(Bucket);
            // A space and non-ASCII characters in the key exercise the path encoding.
            string path = WriteFile(1000), key = "course files/课件 1.bin";

            string etag = client.PutObject(path, key);
            ObjectMetaModel meta = client.GetObjectMeta(key);
            Assert.Equal(etag, meta.ETag);
            // Size comes back as a string.
            Assert.Equal("1000", meta.Size);
            Assert.Equal(File.ReadAllBytes(path).Skip(10).Take(5), client.GetObjectBytes(key, 10, 5));
            // A range past the end gives only the bytes that are stored.
            Assert.Equal(File.ReadAllBytes(path).Skip(990), client.GetObjectBytes(key, 990, 50));

            client.DeleteObject(key);
            // After a delete, a meta request throws, and the message names NoSuchKey.
            var ex = Assert.Throws<BaiDuBosException>(() => client.GetObjectMeta(key));
            Assert.Contains("NoSuchKey", ex.Message);
        }

        [Fact]
        public void MultipartUploadRaisesItsEventsAndStoresTheFile()
        {
            // 2 × 16384 + 100 = 32868 bytes: two full parts and one of 100 bytes, hence rounds 1,
            // 2 and 3.
            string path = WriteFile(2 * PartSize + 100), key = "uploads/lesson 2.mp4";
            var request = new PutMultipartObjectRequest(Bucket) { PartSize = PartSize };
            string initiated = null;
            long bytes = 0;
            var rounds = new List<int>();
            CompletedPartEventHandlerArgs completed = null;
            FaultEventHandlerArgs fault = null;
            request.OnInitiateMultipartUploadFinish += a => initiated = a.uploadId;
            request.OnUploadedPart += a =>
            {
                // Every part notice carries the upload id that initiation reported.
                Assert.Equal(initiated, a.uploadId);
                // Progress bytes add up to the file length; part notices carry the round instead.
                if (a.byteCount > 0)
                    bytes += a.byteCount;
                else
                    rounds.Add(a.round);
            };
            request.OnUploadCompleted += a => completed = a;
            request.OnFaulted += a => fault = a;

            request.AsyncPutPartObject(path, key);

            Assert.True(fault == null, fault?.ex.ToString());
            Assert.NotNull(initiated);
            Assert.Equal(new[] { 1, 2, 3 }, rounds);
            Assert.Equal(2 * PartSize + 100, bytes);
            // Callers cut the location out of the raw reply held in uploadId.
            Assert.StartsWith("{\"location\":\"http://bj.bcebos.com/v1/bk1/uploads/lesson%202.mp4\",", completed.uploadId);
            // The completed event reports the key as given, unencoded.
            Assert.Equal(key, completed.key);
            AssertStoredAs(path, key);
        }

        [Fact]
        public void MultipartUploadWithMorePartsThanConnectionsCompletes()
        {
            // The connection limit applies to the endpoint as reached through the current proxy.
            int limit = ServicePointManager.FindServicePoint(new Uri(BceClientConfiguration.ENDPOINT), WebRequest.DefaultWebProxy).ConnectionLimit;
            // Two more parts than connections. For example, a limit of 2 gives 4 parts of 16384
            // bytes.
            string path = WriteFile((limit + 2) * PartSize), key = "uploads/many parts.bin";
            var request = new PutMultipartObjectRequest(Bucket) { PartSize = PartSize };
            FaultEventHandlerArgs fault = null;
            request.OnFaulted += a => fault = a;

            request.AsyncPutPartObject(path, key);

            Assert.True(fault == null, fault?.ex.ToString());
            AssertStoredAs(path, key);
        }

        [Fact]
        public void MultipartUploadResumesFromItsUploadIdAndRound()
        {
            string path = WriteFile(3 * PartSize + 7), key = "uploads/resumed.bin";
            FaultEventHandlerArgs broken = BreakOffAfterFirstPart(path, key, out IList<BosUploadPartModel> parts);
            // Round 1 means the first part was sent before the break.
            Assert.Equal(1, broken.round);

            var request = new PutMultipartObjectRequest(Bucket) { PartSize = PartSize };
            bool initiated = false;
            CompletedPartEventHandlerArgs completed = null;
            FaultEventHandlerArgs fault = null;
            request.OnInitiateMultipartUploadFinish += a => initiated = true;
            request.OnUploadCompleted += a => completed = a;
            request.OnFaulted += a => fault = a;
            // Passing the upload id, round and parts resumes the upload; 3 × 16384 + 7 bytes make
            // four parts, and only the rest are sent.
            request.AsyncPutPartObject(path, key, broken.uploadId, broken.round, parts);

            Assert.True(fault == null, fault?.ex.ToString());
            // A resumed upload never raises the initiation event.
            Assert.False(initiated);
            Assert.NotNull(completed);
            AssertStoredAs(path, key);
        }

        [Fact]
        public void APausedMultipartUploadWaitsUntilItIsStartedAgain()
        {
            string path = WriteFile(3 * PartSize), key = "uploads/paused.bin";
            var request = new PutMultipartObjectRequest(Bucket) { PartSize = PartSize };
            request.OnUploadedPart += a =>
            {
                // Pause is called from the part handler, on the uploading thread, after the first
                // part.
                if (a.byteCount == 0 && a.round == 1)
                    request.Pause();
            };
            // The upload runs on its own thread because the call does not return while paused.
            var upload = new Thread(() => request.AsyncPutPartObject(path, key));
            upload.Start();

            // After one second the upload is still paused, and nothing has been stored under the
            // key yet.
            Assert.False(upload.Join(1000));
            Assert.Throws<BaiDuBosException>(() => new BosClient(Bucket).GetObjectMeta(key));
            // Start lets the paused upload go on; it must finish within ten seconds.
            request.Start();
            Assert.True(upload.Join(10000));
            AssertStoredAs(path, key);
        }

        [Fact]
        public void AStoppedMultipartUploadIsNotCompleted()
        {
            string path = WriteFile(3 * PartSize), key = "uploads/stopped.bin";
            var request = new PutMultipartObjectRequest(Bucket) { PartSize = PartSize };
            bool completed = false;
            request.OnUploadedPart += a =>
            {
                // Stop ends the upload without completing it, so no object appears under the key.
                if (a.byteCount == 0 && a.round == 1)
                    request.Stop();
            };
            request.OnUploadCompleted += a => completed = true;

            request.AsyncPutPartObject(path, key);

            Assert.False(completed);
            Assert.Throws<BaiDuBosException>(() => new BosClient(Bucket).GetObjectMeta(key));
        }

        [Fact]
        public void ListMultipartUploadsShowsAnUnfinishedUploadUntilItIsAborted()
        {
            var client = new BosClient(Bucket);
            string key = "uploads/课件 aborted.bin";
            // Breaking off leaves the upload open on the server, with one part sent.
            string uploadId = BreakOffAfterFirstPart(WriteFile(2 * PartSize), key, out _).uploadId;

            Assert.Contains(client.ListMultipartUploads().uploads, u => u.uploadId == uploadId && u.key == key);
            Assert.True(client.AbortMultipartUpload(key, uploadId));
            Assert.DoesNotContain(client.ListMultipartUploads().uploads, u => u.uploadId == uploadId);
            // A second abort of the same id returns false instead of throwing.
            Assert.False(client.AbortMultipartUpload(key, uploadId));
        }

        [Fact]
        public void ConvertMediaJobIsSubmittedAndFoundByItsId()
        {
            // The job's source object is stored first.
            new BosClient(Bucket).PutObject(WriteFile(300), "video/lesson 3.avi");
            var media = new BosClient();

            string jobId = media.PutConvertMediaJob("video/lesson 3.avi", "video/lesson 3.mp4");
            MediaSearchJobResultModel job = media.SearchConvertMediaJob(jobId);

            Assert.Equal(jobId, job.jobId);
            // A search straight after submitting already reports SUCCESS.
            Assert.Equal("SUCCESS", job.jobStatus);
            Assert.Equal(BceClientConfiguration.MEDIA_PIPELINENAME1, job.pipelineName);
            Assert.Equal("video/lesson 3.avi", job.source.sourceKey);
            Assert.Equal("video/lesson 3.mp4", job.target.targetKey);
            Assert.Equal(BceClientConfiguration.MEDIA_DEFAULTPRESET, job.target.presetName);
        }

        [Fact]
        public void GetObjectUrlIsAcceptedWithoutFurtherSigning()
        {
            var client = new BosClient(Bucket);
            string path = WriteFile(500), key = "pictures/head (1).png";
            client.PutObject(path, key);

            // A plain WebClient with no added headers fetches the returned URL, so everything
            // needed to authorise it travels in the URL.
            using (var web = new WebClient())
                Assert.Equal(File.ReadAllBytes(path), web.DownloadData(client.GetObjectUrl(key, 60)));
        }

        [Fact]
        public void ASignatureOfPathQueryAndHeadersIsAccepted()
        {
            var client = new BosClient(Bucket);
            string path = WriteFile(700), key = "pictures/head (2).png";
            client.PutObject(path, key);

            // The headers that GetObjectBytes sends: its content type and the host.
            string auth = client.GetSignature(Bucket + "/" + HttpUtils.normalizePath(key), "", "content-type:" + HttpUtils.UriEncode("application/json; charset=utf-8", true) + "\nhost:" + BceClientConfiguration.HOST);

            // When a signature is passed in, GetObjectBytes sends that one. The header lines are
            // in name order, joined by newlines, with URI-encoded values.
            Assert.Equal(File.ReadAllBytes(path), client.GetObjectBytes(key, 0, 700, auth));
        }

        [Fact]
        public void AServerThatCannotBeReachedEndsInItsWebException()
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // This port was free a moment ago and nothing listens on it, so the connection fails.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
            try
            {
                // A transport failure surfaces as the bare WebException. A refusal from the server
                // comes as BaiDuBosException with the WebException inside.
                Assert.Throws<WebException>(() => new BosClient(Bucket).GetObjectMeta("any.bin"));
            }
            finally
            {
                // The default proxy is process-wide, so the fixture's proxy is put back even if
                // the assertion fails.
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        [Fact]
        public void AWrongSecretKeyEndsInBaiDuBosExceptionOrOnFaulted()
        {
            string path = WriteFile(PartSize + 1), key = "uploads/refused.bin";
            // Start points the default proxy at the second server; the finally block points it
            // back at the fixture's server.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // A server with a different secret key rejects every signature the client makes, with
            // 403.
            using (BosServerFixture.Start("another-secret-key"))
            {
                try
                {
                    var ex = Assert.Throws<BaiDuBosException>(() => new BosClient(Bucket).PutObject(path, key));
                    Assert.Contains("\"code\":\"SignatureDoesNotMatch\"", ex.Message);
                    // The server's reply stays reachable through the inner WebException's
                    // response.
                    Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)((WebException)ex.InnerException).Response).StatusCode);

                    var request = new PutMultipartObjectRequest(Bucket) { PartSize = PartSize };
                    FaultEventHandlerArgs fault = null;
                    bool completed = false;
                    request.OnFaulted += a => fault = a;
                    request.OnUploadCompleted += a => completed = true;
                    request.AsyncPutPartObject(path, key);
                    // In a multipart upload the refusal arrives through OnFaulted instead of being
                    // thrown.
                    Assert.IsType<WebException>(fault.ex.InnerException);
                    // Initiation itself was refused, so there is no upload id to resume.
                    Assert.Null(fault.uploadId);
                    Assert.False(completed);
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                }
            }
        }
    }
}
