// Stand-in for the teaching platform's web API, the server behind the WebApiAddress2, NewUrl and Url
// settings. A small core: an HttpListener on the port for any host, a route table filled from the [Route]
// methods of the classes in Routes/ (one file per API area), in-memory data seeded from
// PlatformData.json (Store), bearer tokens issued at login, and the reply formats the clients read:
//   Reply.Base64  - a JSON string holding Base64 of the UTF-8 JSON (013's 7-argument commands and
//                   version "1.0" commands with Base64 on; 004's IsBase64 entries);
//   Reply.Wrapped - {"result":...,"success":true,...} (013's version "1.0" commands without Base64);
//   Reply.Raw     - the JSON itself (013's version "2.0" commands; 004's other entries);
//   Reply.Text    - a plain text (the update files' versions);
//   Reply.File    - the bytes of a file (the training tools' downloads).
// A route whose path ends in "/*" serves every name under that folder (Call.Name).
// A handler answers an error by throwing ApiError: its status, and its text as the body, which the
// clients turn into the message of a WebException (013's TerminalPool hands it to ErrorChanged).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public enum Reply { Raw, Wrapped, Base64, Text, File }

    /// <summary>Puts a static method (Call -> result) into the route table under a path.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path, Reply reply)
        {
            Path = path;
            Reply = reply;
        }

        /// <summary>Path without the leading slash and query, matched ignoring case.</summary>
        public string Path { get; }
        public Reply Reply { get; }
        /// <summary>Served without a bearer token (login, version check).</summary>
        public bool Anonymous { get; set; }
    }

    public class ApiError : Exception
    {
        public ApiError(HttpStatusCode status, string message) : base(message)
        {
            Status = status;
        }

        public HttpStatusCode Status { get; }
    }

    /// <summary>One request as a handler sees it.</summary>
    public class Call
    {
        public System.Collections.Specialized.NameValueCollection Query { get; set; }
        /// <summary>The JSON body, or null when there is none.</summary>
        public JToken Body { get; set; }
        /// <summary>The user the token belongs to; null on anonymous routes.</summary>
        public JObject User { get; set; }
        /// <summary>The last segment of the path (the name a "folder/*" route serves).</summary>
        public string Name { get; set; }
        /// <summary>The address asked for.</summary>
        public Uri Url { get; set; }

        public int IntArg(string name)
        {
            int.TryParse(Query[name], out int value);
            return value;
        }
    }

    public static class Server
    {
        const string Denied = "{\"Message\":\"Authorization has been denied for this request.\"}";

        class Route
        {
            public RouteAttribute Info;
            public Func<Call, object> Handler;
        }

        static readonly Dictionary<string, Route> routes = new Dictionary<string, Route>(StringComparer.OrdinalIgnoreCase);
        static HttpListener listener;

        public static Store Data { get; private set; }

        static Server()
        {
            foreach (MethodInfo method in typeof(Server).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                foreach (RouteAttribute info in method.GetCustomAttributes<RouteAttribute>())
                    routes.Add(info.Path, new Route { Info = info, Handler = (Func<Call, object>)Delegate.CreateDelegate(typeof(Func<Call, object>), method) });
        }

        /// <summary>Serves http://127.0.0.1:port/ with the data of dataFile (default: PlatformData.json beside this assembly).</summary>
        public static void Start(int port, string dataFile = null)
        {
            Data = Store.Load(dataFile ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "PlatformData.json"));
            listener = new HttpListener();
            // Any host: the update files are reached with the server as proxy, under their own host.
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public static void Stop()
        {
            listener.Close();
        }

        /// <summary>The reply wrapper of the platform (AjaxResponseModel on the client side).</summary>
        public static object Ok(object result)
        {
            return new { result, targetUrl = (string)null, success = true, error = (object)null, unAuthorizedRequest = false };
        }

        static void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
            }
            catch (Exception)
            {
                return; // stopped
            }
            listener.BeginGetContext(OnContext, null);
            HttpStatusCode status = HttpStatusCode.OK;
            object body;
            try
            {
                body = Answer(context.Request);
            }
            catch (ApiError e)
            {
                status = e.Status;
                body = e.Message;
            }
            catch (Exception e)
            {
                status = HttpStatusCode.InternalServerError;
                body = e.Message;
            }
            Send(context, status, body);
        }

        static object Answer(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath.Trim('/');
            int folder = path.LastIndexOf('/');
            if (!routes.TryGetValue(path, out Route route) && (folder < 0 || !routes.TryGetValue(path.Substring(0, folder) + "/*", out route)))
                throw new ApiError(HttpStatusCode.NotFound, "No HTTP resource was found that matches the request URI '" + request.Url + "'.");
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                text = reader.ReadToEnd();
            var call = new Call { Query = request.QueryString, Body = text.Trim().Length == 0 ? null : JToken.Parse(text), Name = Uri.UnescapeDataString(path.Substring(folder + 1)), Url = request.Url };
            object result;
            lock (Data)
            {
                if (!route.Info.Anonymous && (call.User = Data.UserOfToken(request.Headers["Authorization"])) == null)
                    throw new ApiError(HttpStatusCode.Unauthorized, Denied);
                result = route.Handler(call);
            }
            switch (route.Info.Reply)
            {
                case Reply.Wrapped:
                    return JsonConvert.SerializeObject(Ok(result));
                case Reply.Base64:
                    return JsonConvert.SerializeObject(Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result))));
                case Reply.Text:
                    return (string)result;
                case Reply.File:
                    return result;
                default:
                    return JsonConvert.SerializeObject(result);
            }
        }

        static void Send(HttpListenerContext context, HttpStatusCode status, object body)
        {
            HttpListenerResponse response = context.Response;
            byte[] bytes = body as byte[] ?? Encoding.UTF8.GetBytes((string)body);
            response.StatusCode = (int)status;
            response.ContentType = body is byte[] ? "application/octet-stream" : "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
