// Stand-in for Baidu's object storage (BOS, bj.bcebos.com) and its media-transcoding service
// (media.bj.baidubce.com), the servers of 002 (Calnorex.BaiDuBCE). An HttpListener that keeps
// objects, multipart uploads and transcoding jobs in memory and checks every bce-auth-v1
// signature against its own access key / secret key. Clients reach it as their HTTP proxy
// (WebRequest.DefaultWebProxy), so requests arrive in absolute-URI form with the service's Host.
// It also stands for the picture host of the public bucket (mediapublic.images.example).
// Start: BosServer PORT ACCESS_KEY SECRET_KEY [PUBLIC_READ_BUCKET...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    /// <summary>
    /// Each request is read whole and its signature checked, then handled under one lock against
    /// in-memory tables of objects, multipart uploads and jobs. As a result, requests are served
    /// one at a time and all data is lost when the process ends, whereas the real services store
    /// objects durably and serve requests concurrently.
    /// </summary>
    public class BosServer : IDisposable
    {
        class Upload { public string Bucket, Key; public SortedDictionary<int, byte[]> Parts = new SortedDictionary<int, byte[]>(); }
        class Reply { public int Status = 200; public byte[] Body = new byte[0]; public string ETag, ContentRange, Type = "application/octet-stream"; }

        readonly HttpListener listener = new HttpListener();
        readonly string accessKey, secretKey;
        readonly object gate = new object();
        readonly Dictionary<string, byte[]> objects = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();
        readonly Dictionary<string, JObject> jobs = new Dictionary<string, JObject>();

        /// <summary>Buckets whose objects anyone may read unsigned (public-read, as the platform's public bucket).</summary>
        public ISet<string> PublicReadBuckets { get; } = new HashSet<string>();

        public BosServer(int port, string accessKey, string secretKey)
        {
            this.accessKey = accessKey;
            this.secretKey = secretKey;
            // Any host: requests come as to a proxy, with Host bj.bcebos.com or media.bj.baidubce.com.
            listener.Prefixes.Add($"http://*:{port}/");
        }

        public static void Main(string[] args)
        {
            using (var server = new BosServer(int.Parse(args[0]), args[1], args[2]))
            {
                server.PublicReadBuckets.UnionWith(args.Skip(3));
                server.Start();
                Console.WriteLine($"BOS stand-in on port {args[0]}; Enter stops it.");
                Console.ReadLine();
            }
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        void Serve(HttpListenerContext context)
        {
            var req = context.Request;
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                req.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            // The raw target is what the client signed; an absolute URI loses its scheme and host.
            string raw = req.RawUrl.StartsWith("http://") ? req.RawUrl.Substring(req.RawUrl.IndexOf('/', 7)) : req.RawUrl;
            // The picture host (BUCKET.images.example/KEY@STYLE) reads the bucket's objects; the style, a resize, is skipped.
            string host = req.Headers["Host"] ?? "";
            if (host.EndsWith(".images.example"))
                raw = "/v1/" + host.Substring(0, host.IndexOf('.')) + raw.Split('@')[0];
            // So does an object's address with an image style (KEY@s_1,w_100,h_100), as the teacher client reads course covers.
            else if (req.HttpMethod == "GET")
                raw = raw.Split('@')[0];
            int mark = raw.IndexOf('?');
            string path = mark < 0 ? raw : raw.Substring(0, mark), query = mark < 0 ? "" : raw.Substring(mark + 1);
            var args = query.Split('&').Where(p => p != "").Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
            Reply reply;
            try
            {
                string refusal = CheckSignature(req, path, query, args);
                if (refusal != null)
                    reply = Error(403, refusal, "The request is not signed with this server's keys.");
                else
                    lock (gate)
                        reply = Handle(req, path, args, body);
            }
            catch (Exception ex)
            {
                reply = Error(400, "InvalidArgument", ex.Message);
            }
            var res = context.Response;
            res.StatusCode = reply.Status;
            res.ContentType = reply.Type;
            if (reply.ETag != null)
                res.AddHeader("ETag", "\"" + reply.ETag + "\"");
            if (reply.ContentRange != null)
                res.AddHeader("Content-Range", reply.ContentRange);
            res.ContentLength64 = reply.Body.Length;
            try { res.OutputStream.Write(reply.Body, 0, reply.Body.Length); res.Close(); }
            catch (Exception) { res.Abort(); }
        }

        /// <summary>Null when the request carries a valid signature of this server's keys, else the BCE error code.</summary>
        string CheckSignature(HttpListenerRequest req, string path, string query, Dictionary<string, string> args)
        {
            string auth = req.Headers["Authorization"];
            if (auth == null && !args.TryGetValue("authorization", out auth))
                return req.HttpMethod == "GET" && PublicReadBuckets.Contains(path.Split('/').ElementAtOrDefault(2) ?? "") ? null : "AccessDenied";
            string[] f = auth.Split('/');
            if (f.Length != 6 || f[0] != "bce-auth-v1" || f[1] != accessKey)
                return "InvalidAccessKeyId";
            DateTime signedAt = DateTime.ParseExact(f[2], "yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            if (DateTime.UtcNow > signedAt.AddSeconds(int.Parse(f[3])))
                return "RequestExpired";
            // An empty signed-headers field means BCE's default set.
            string[] named = f[4].Split(';');
            var headers = req.Headers.AllKeys.Select(k => k.ToLowerInvariant())
                .Where(k => f[4] == "" ? k == "host" || k == "content-length" || k == "content-type" || k == "content-md5" || k.StartsWith("x-bce-") : named.Contains(k))
                .Select(k => k + ":" + Encode(req.Headers[k].Trim())).OrderBy(h => h, StringComparer.Ordinal);
            var queryLines = query.Split('&').Where(p => p != "" && !p.StartsWith("authorization=", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Contains("=") ? p : p + "=").OrderBy(p => p, StringComparer.Ordinal);
            string canonical = req.HttpMethod + "\n" + path + "\n" + string.Join("&", queryLines) + "\n" + string.Join("\n", headers);
            return Hmac(Hmac(secretKey, string.Join("/", f, 0, 4)), canonical) == f[5] ? null : "SignatureDoesNotMatch";
        }

        Reply Handle(HttpListenerRequest req, string path, Dictionary<string, string> args, byte[] body)
        {
            string method = req.HttpMethod;
            string[] seg = path.Split(new[] { '/' }, 4);
            if (seg.Length > 2 && seg[1] == "v3" && seg[2] == "job")
                return seg.Length == 3 ? CreateJob(body) : FindJob(seg[3]);
            if (seg.Length < 3 || seg[1] != "v1")
                return Error(404, "NoSuchBucket", "No such bucket.");
            string bucket = seg[2];
            if (seg.Length == 3 || seg[3] == "")
                return method == "GET" && args.ContainsKey("uploads") ? ListUploads(bucket) : Error(405, "MethodNotAllowed", method);
            string key = Uri.UnescapeDataString(seg[3]), name = bucket + "/" + key;
            Upload upload = null;
            if (args.TryGetValue("uploadId", out string uploadId) && (!uploads.TryGetValue(uploadId, out upload) || upload.Bucket + "/" + upload.Key != name))
                return Error(404, "NoSuchUpload", "No such upload: " + uploadId);
            byte[] data;
            switch (method)
            {
                case "POST" when args.ContainsKey("uploads"):
                    uploadId = Guid.NewGuid().ToString("N");
                    uploads[uploadId] = new Upload { Bucket = bucket, Key = key };
                    return Json(new { bucket, key, uploadId });
                case "PUT" when upload != null:
                    int partNumber = int.Parse(args["partNumber"]);
                    upload.Parts[partNumber] = body;
                    return new Reply { ETag = Md5(body) };
                case "POST" when upload != null:
                    var parts = JObject.Parse(Encoding.UTF8.GetString(body))["parts"];
                    var joined = new MemoryStream();
                    foreach (var part in parts)
                    {
                        if (!upload.Parts.TryGetValue((int)part["partNumber"], out data) || Md5(data) != (string)part["eTag"])
                            return Error(400, "InvalidPart", "Part " + part["partNumber"] + " was not uploaded with that eTag.");
                        joined.Write(data, 0, data.Length);
                    }
                    objects[name] = joined.ToArray();
                    uploads.Remove(uploadId);
                    // Callers cut the location out of the text, so it comes first, with no space after the colon.
                    return Json(new { location = $"http://{req.Headers["Host"]}{path}", bucket, key, eTag = Md5(objects[name]) });
                case "DELETE" when upload != null:
                    uploads.Remove(uploadId);
                    return new Reply();
                case "PUT":
                    string sha256 = req.Headers["x-bce-content-sha256"];
                    if (sha256 != null && sha256 != Hex(SHA256.Create().ComputeHash(body)))
                        return Error(400, "BadDigest", "x-bce-content-sha256 does not match the content.");
                    objects[name] = body;
                    return new Reply { ETag = Md5(body) };
                case "GET":
                    if (!objects.TryGetValue(name, out data))
                        return Error(404, "NoSuchKey", "No such key: " + key);
                    string asked = req.Headers["Range"];
                    if (asked == null)
                        return new Reply { Body = data, ETag = Md5(data) };
                    string[] range = asked.Substring("bytes=".Length).Split('-');
                    long from = long.Parse(range[0]), to = range[1] == "" ? data.Length - 1 : Math.Min(long.Parse(range[1]), data.Length - 1);
                    if (from >= data.Length || from > to)
                        return Error(416, "InvalidRange", asked);
                    return new Reply { Status = 206, Body = data.Skip((int)from).Take((int)(to - from + 1)).ToArray(), ETag = Md5(data), ContentRange = $"bytes {from}-{to}/{data.Length}" };
                case "DELETE":
                    return objects.Remove(name) ? new Reply() : Error(404, "NoSuchKey", "No such key: " + key);
            }
            return Error(405, "MethodNotAllowed", method);
        }

        Reply ListUploads(string bucket)
        {
            // All of a bucket's uploads come back in one page, with fixed paging fields. The real
            // listing honours its marker and limit arguments, which this stub ignores.
            var list = uploads.Where(u => u.Value.Bucket == bucket)
                .Select(u => new { key = u.Value.Key, uploadId = u.Key, owner = new { id = accessKey, displayName = accessKey } }).ToList();
            return Json(new { bucket, keyMarker = "", nextKeyMarker = "", maxUploads = 1000, isTruncated = false, uploads = list });
        }

        /// <summary>A job succeeds when its source object is held here: the target is written beside it, as a copy.</summary>
        Reply CreateJob(byte[] body)
        {
            JObject job = JObject.Parse(Encoding.UTF8.GetString(body));
            string now = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"), sourceKey = (string)job["source"]["sourceKey"];
            // The source key is looked up in every bucket held here, and the first match wins. The
            // target then lands in that same bucket, while the real service takes its source and
            // target buckets from the job's pipeline, which this stub does not read.
            string source = objects.Keys.FirstOrDefault(k => k.Substring(k.IndexOf('/') + 1) == sourceKey);
            job["jobId"] = "job-" + Guid.NewGuid().ToString("N");
            // The real media service transcodes in the background, so a new job is first reported
            // as pending or running. Here each job is finished before the reply, with identical
            // create, start and end times.
            job["createTime"] = job["startTime"] = job["endTime"] = now;
            if (source == null)
            {
                job["jobStatus"] = "FAILED";
                job["error"] = new JObject { ["code"] = "JobFailed", ["message"] = "No such source key: " + sourceKey };
            }
            else
            {
                job["jobStatus"] = "SUCCESS";
                objects[source.Substring(0, source.IndexOf('/') + 1) + (string)job["target"]["targetKey"]] = objects[source];
            }
            jobs[(string)job["jobId"]] = job;
            return Json(new { jobId = job["jobId"] });
        }

        Reply FindJob(string jobId) =>
            jobs.TryGetValue(jobId, out JObject job) ? Json(job) : Error(404, "JobNotFound", "No such job: " + jobId);

        static Reply Json(object value, int status = 200) =>
            new Reply { Status = status, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), Type = "application/json; charset=utf-8" };

        static Reply Error(int status, string code, string message) =>
            Json(new { code, message, requestId = Guid.NewGuid().ToString() }, status);

        static string Hmac(string key, string message)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return Hex(hmac.ComputeHash(Encoding.UTF8.GetBytes(message)));
        }

        static string Md5(byte[] data) => Hex(MD5.Create().ComputeHash(data));

        static string Hex(byte[] bytes) => BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();

        /// <summary>RFC 3986 percent-encoding with uppercase hex, as BCE canonical headers use it.</summary>
        static string Encode(string value) =>
            string.Concat(Encoding.UTF8.GetBytes(value).Select(b => char.IsLetterOrDigit((char)b) && b < 128 || "-._~".IndexOf((char)b) >= 0 ? ((char)b).ToString() : "%" + b.ToString("X2")));
    }
}
