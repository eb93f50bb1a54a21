// Stand-in for the teaching platform's web API: addresses of resources in object storage (BOS).
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace PlatformServer.Routes
{
    static class Resources
    {
        /// <summary>
        /// The play address of a resource: its object URL signed for GET with the seeded BOS keys
        /// (bce-auth-v1, valid one hour, carried in the authorization query parameter, after the
        /// address's own query); an address relative to the server is made absolute.
        /// </summary>
        [Route("api/common/getresurl", Reply.Wrapped)]
        static object GetResUrl(Call call)
        {
            var url = new Uri(call.Url, call.Query["url"]);
            string auth = Sign("GET", url.AbsolutePath, "", "host:" + url.Host, 3600);
            return url.AbsoluteUri + (url.Query == "" ? "?" : "&") + "authorization=" + Uri.EscapeDataString(auth);
        }

        /// <summary>bce-auth-v1/{AK}/{UTC time}/{seconds}//{signature} of a canonical request.</summary>
        public static string Sign(string method, string path, string query, string headers, int seconds)
        {
            string prefix = string.Format(CultureInfo.InvariantCulture, "bce-auth-v1/{0}/{1:yyyy-MM-dd'T'HH:mm:ss'Z'}/{2}", Server.Data.Root["bos"]["ak"], DateTime.UtcNow, seconds);
            string signingKey = Hmac((string)Server.Data.Root["bos"]["sk"], prefix);
            return prefix + "//" + Hmac(signingKey, method + "\n" + path + "\n" + query + "\n" + headers);
        }

        static string Hmac(string key, string message)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(message))).Replace("-", "").ToLower();
        }
    }
}
