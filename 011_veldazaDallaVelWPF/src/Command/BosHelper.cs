/*
 * Holds the object-storage host, fetches the private and public bucket names from the web API, and
 * URL-encodes object paths. CommonMethod.GetImageResThumbnail uses HOST when it builds a signed
 * thumbnail request.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.Communication;
using veldaza.DallaVel.Core;
using System;
using System.Text;
using System.Web;
using veldaza.DallaVel.Model;
using log4net;

namespace veldaza.DallaVel.WPF.Command
{
    public class BosHelper
    {
        public static readonly string ENDPOINT = "http://bj.bcebos.com";

        public static readonly string HOST = "bj.bcebos.com";
        public static readonly string VERSION = "v1";
        public static readonly string ServerBucket = "/api/DallaVel/GetServerBucket";
        public static readonly string ServerPublicBucket = "/api/DallaVel/GetServerPublicBucket";
        /// <summary>
        /// Static initializers run in declaration order, so ServerBucket and ServerPublicBucket
        /// must stay above these two fields. Each field costs an HTTP GET when the class is
        /// initialized. If that fails, the TypeInitializationException comes back on every later
        /// use of BosHelper.
        /// </summary>
        public static readonly string BUCKETNAME = GetServerBucket();
        public static readonly string PUBLIC_BUCKETNAME = GetServerPublicBucket();

        public static string GetServerBucket() {
            return HttpRequestClass.ConvertResponseToModel<string>(HttpRequestClass.GetHttpWebResponseMethodIsGet(TerminalPool.WebApiAddress2 + ServerBucket));
        }

        public static string GetServerPublicBucket()
        {
            return HttpRequestClass.ConvertResponseToModel<string>(HttpRequestClass.GetHttpWebResponseMethodIsGet(TerminalPool.WebApiAddress2 + ServerPublicBucket));
        }

        public static string normalizePath(string path)
        {
            // Only the encoding of "/" is undone, so "a b/c" becomes "a%20b/c".
            return normalize(path).Replace("%2F", "/");
        }

        public static string normalize(string str)
        {
            var builder = new StringBuilder();
            foreach (var c in str)
            {
                // A character whose UrlEncode result is longer than one character is replaced by
                // that result in upper case, so "é" becomes "%C3%A9" and "/" becomes "%2F".
                // UrlEncode turns a space into "+", which is one character, so the space is kept
                // here and becomes %20 at the end.
                if (HttpUtility.UrlEncode(c.ToString()).Length > 1)
                {
                    builder.Append(HttpUtility.UrlEncode(c.ToString()).ToUpper());
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString().Replace(" ", "%20");
        }
    }
}
