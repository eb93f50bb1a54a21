// Stand-in for the teaching platform's file server under 009's DownUrl: the training tools it
// downloads as download/CODE.zip, zipped on request from the files the data lists for the code under
// "downloads" (name -> text; a text "@FILE" is that file beside the server, such as the Unity
// stand-in UnityTraining.exe as the tool's program).
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class Download
    {
        /// <summary>The zip of a tool's files; null when the data lists none for the code.</summary>
        public static byte[] Zip(string code)
        {
            var files = Server.Data.Root["downloads"]?[code] as JObject;
            if (files == null)
                return null;
            string dir = Path.GetDirectoryName(typeof(Download).Assembly.Location);
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (JProperty file in files.Properties())
                    {
                        string text = (string)file.Value;
                        byte[] bytes = text.StartsWith("@") ? File.ReadAllBytes(Path.Combine(dir, text.Substring(1))) : Encoding.UTF8.GetBytes(text);
                        using (Stream entry = zip.CreateEntry(file.Name).Open())
                            entry.Write(bytes, 0, bytes.Length);
                    }
                }
                return memory.ToArray();
            }
        }

        [Route("download/*", Reply.File, Anonymous = true)]
        static object Tool(Call call)
        {
            byte[] zip = call.Name.EndsWith(".zip") ? Zip(call.Name.Substring(0, call.Name.Length - 4)) : null;
            if (zip == null)
                throw new ApiError(HttpStatusCode.NotFound, "");
            return zip;
        }
    }
}
