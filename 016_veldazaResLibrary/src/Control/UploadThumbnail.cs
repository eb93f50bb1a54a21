/*
 * Uploads a local picture to the public bucket of an object storage service and returns the
 * picture's public URL. Start asks the web API for an object key for the file name, and
 * UploadResource hands the file to a multipart put request under that key. Start then builds the
 * URL from the endpoint, version, bucket and key. The put request calls back into this class for
 * signatures, which are fetched from the web API. It also calls back for progress, completion and
 * faults, which are passed on through the three public events. Web API replies arrive as quoted
 * base64 strings and are decoded to UTF-8 text.
 */
namespace veldaza.ResLibrary.Control
{
    using Calnorex.BaiDuBCE;
    using Calnorex.BaiDuBCE.Model;
    using veldaza.ResLibrary.Model;
    using veldaza.DallaVel.WPF.Command;
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    public class UploadThumbnail
    {
        public event OnUploadCompleted UploadCompleted;

        public event OnUploading Uploading;

        public event EventHandler UploadFaulted;

        /// <summary>
        /// Returns a URL of the form endpoint/version/bucket/key. The key is the one obtained
        /// before the put request is handed the file, so the URL is built without waiting for
        /// UploadCompleted.
        /// </summary>
        public string Start(string LocalPicturePath)
        {
            string path = this.UploadResource(BosHelper.PUBLIC_BUCKETNAME, Globals.WebApiAddress + "api/PublicApi/GetVECloudHeadPicture?fileName=" + Path.GetFileName(LocalPicturePath), LocalPicturePath);
            // The key goes through the storage library's path normalizer before it is placed in
            // the URL path.
            path = string.Format("{0}/{1}/{2}/{3}", new object[] { BceClientConfiguration.ENDPOINT, BceClientConfiguration.VERSION, BosHelper.PUBLIC_BUCKETNAME, HttpUtils.normalizePath(path) });
            return path;
        }

        /// <summary>
        /// Command is a complete URL, not a pattern with arguments. The decoded reply text is both
        /// the argument given to the put request and the value returned to Start.
        /// </summary>
        private string UploadResource(string BucketName, string Command, string localPath)
        {
            string responseBody = string.Empty;
            string uriString = string.Format(Command);
            DateTime now = DateTime.Now;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uriString);
            request.Method = "GET";
            request.ContentType = "application/json; charset=utf-8";
            WebResponse response = request.GetResponse();
            using (Stream responseStream = response.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(responseStream))
                {
                    // The reply is a JSON string, so its quotes are stripped before base64
                    // decoding. A reply that is not valid base64 makes FromBase64String throw, and
                    // no put request is created.
                    byte[] bytes = Convert.FromBase64String(reader.ReadToEnd().Replace("\"", ""));
                    responseBody = Encoding.UTF8.GetString(bytes);
                }
            }
            request.Abort();
            request = null;
            response.Close();
            response = null;
            DateTime time3 = DateTime.Now;
            // Logs the start time, end time and duration in seconds of the key request.
            Common.SaveLog(string.Format("Request \tStartTime:{0},\tEndTime:{1},\tTimeLength:{2}\tUrl:{3}", new object[] { now.ToString("yyyy-MM-dd HH:mm:ss fff"), time3.ToString("yyyy-MM-dd HH:mm:ss fff"), (time3 - now).TotalSeconds, uriString }));
            // Parts are 20971520 bytes, which is 20 × 1024 × 1024. signatureKeyFrom is set to
            // WebApi, and the handler wired to OnCreateSignature gets each signature from the web
            // API.
            PutMultipartObjectRequest request2 = new PutMultipartObjectRequest(BucketName)
            {
                PartSize = 20971520,
                signatureKeyFrom = SignatureKeyFromEnum.WebApi
            };
            // All handlers are attached before AsyncPutPartObject is called, so callbacks raised
            // by that call find them in place.
            request2.OnInitiateMultipartUploadFinish += new InitiateMultipartUploadFinishedEventHandler(this.Putmultipartobjectrequest_OnInitiateMultipartUploadFinish);
            request2.OnUploadedPart += new UploadedPartEventHandler(this.Putmultipartobjectrequest_OnUploadedPart);
            request2.OnUploadCompleted += new CompletedPartEventHandler(this.Putmultipartobjectrequest_OnUploadCompleted);
            request2.OnFaulted += new FaultEventHandler(this.Putmultipartobjectrequest_OnFaulted);
            request2.OnCreateSignature += new CreateSignatureEventHandler(this.Putmultipartobjectrequest_OnCreateSignature);
            // The decoded key text is passed as the second argument, after the local file path.
            request2.AsyncPutPartObject(localPath, responseBody, null, 0, null);
            return responseBody;
        }

        private void Putmultipartobjectrequest_OnFaulted(FaultEventHandlerArgs args)
        {
            if (this.UploadFaulted != null)
            {
                this.UploadFaulted(this, args);
            }
        }

        /// <summary>
        /// Forwards the part progress to Uploading as process divided by maxProcess.
        /// </summary>
        private void Putmultipartobjectrequest_OnUploadedPart(UploadedPartEventHandlerArgs args)
        {
            if (this.Uploading != null)
            {
                this.Uploading(this, args.process / args.maxProcess);
            }
        }

        private void Putmultipartobjectrequest_OnInitiateMultipartUploadFinish(InitiateMultipartUploadFinishedArgs args)
        {
        }

        /// <summary>
        /// Extracts the location value from the JSON text carried in args.uploadId and raises
        /// UploadCompleted with it. Nothing is parsed when no handler is attached.
        /// </summary>
        private void Putmultipartobjectrequest_OnUploadCompleted(CompletedPartEventHandlerArgs args)
        {
            if (this.UploadCompleted != null)
            {
                // "location": is 11 characters long, so adding 12 also skips the opening quote of
                // the value. With {"location":"a/b.png","x":1}, the substring starts at
                // a/b.png","x":1}.
                string path = args.uploadId.Substring(args.uploadId.IndexOf("\"location\":") + 12);
                // Cuts the text at the first "," sequence, which leaves a/b.png. The location must
                // therefore be followed by another key; otherwise IndexOf returns -1 and Substring
                // throws.
                path = path.Substring(0, path.IndexOf("\",\""));
                this.UploadCompleted(this, path);
            }
        }

        /// <summary>
        /// Called by the put request to sign a call. The path, query string and headers are sent to
        /// the web API's CreateSignature endpoint, and the decoded reply is returned as the
        /// signature. The default expiration 0x708 is 1800 seconds, or 30 minutes. The request is
        /// synchronous, so a network error is thrown to the caller.
        /// </summary>
        private string Putmultipartobjectrequest_OnCreateSignature(string path, string queryString, string headers, string httpMethod, int expiration_in_seconds = 0x708)
        {
            // Placeholder {4} takes httpMethod and {3} takes expiration_in_seconds. This matches
            // their positions in the argument array, not their order in the URL.
            string uriString = string.Format(Globals.WebApiAddress + "api/PublicApi/CreateSignature?path={0}&queryString={1}&headers={2}&httpMethod={4}&expiration_in_seconds={3}", new object[] { HttpUtils.normalizePath(path), HttpUtils.normalizePath(queryString), HttpUtils.normalizePath(headers), expiration_in_seconds, httpMethod });
            string str = string.Empty;
            DateTime now = DateTime.Now;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uriString);
            request.Method = "GET";
            request.ContentType = "application/json; charset=utf-8";
            WebResponse response = request.GetResponse();
            using (Stream responseStream = response.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(responseStream))
                {
                    byte[] bytes = Convert.FromBase64String(reader.ReadToEnd().Replace("\"", ""));
                    str = Encoding.UTF8.GetString(bytes);
                }
            }
            request.Abort();
            request = null;
            response.Close();
            response = null;
            DateTime time3 = DateTime.Now;
            Common.SaveLog(string.Format("Request \tStartTime:{0},\tEndTime:{1},\tTimeLength:{2}\tUrl:{3}", new object[] { now.ToString("yyyy-MM-dd HH:mm:ss fff"), time3.ToString("yyyy-MM-dd HH:mm:ss fff"), (time3 - now).TotalSeconds, uriString }));
            return str;
        }

        /// <summary>
        /// path is the location parsed from the completion reply.
        /// </summary>
        public delegate void OnUploadCompleted(object o, string path);

        /// <summary>
        /// process is the ratio computed in the part handler.
        /// </summary>
        public delegate void OnUploading(object o, double process);
    }
}
