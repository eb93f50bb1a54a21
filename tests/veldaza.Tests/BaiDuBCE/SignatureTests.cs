/*
 * Checks the bce-auth-v1 authorization string from BosClient.GetSignature by recomputing it
 * independently, and checks HttpUtils' two percent-encoders. The signing test splits the result on
 * slashes and checks each field. It then takes the HMAC of the first four fields under the secret
 * key as the signing key, and signs a hand-written canonical request with that key. The last field
 * must match that signature exactly.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Calnorex.BaiDuBCE;
using Xunit;

namespace veldaza.Tests.BaiDuBCE
{
    public class SignatureTests
    {
        /// <summary>
        /// Returns the HMAC-SHA256 of the UTF-8 message under the UTF-8 key as lowercase hex with
        /// the dashes removed, which is the form of both the signing key and the signature.
        /// </summary>
        static string Hmac(string key, string message)
        {
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return BitConverter.ToString(h.ComputeHash(Encoding.UTF8.GetBytes(message))).Replace("-", "").ToLower();
        }

        [Fact]
        public void GetObjectSignatureFollowsTheBceAuthV1Steps()
        {
            string auth = new BosClient("bk1").GetSignature("dir one/课件 [1].mp4", 600);

            // bce-auth-v1/{AK}/{UTC time}/{seconds}//{signature}
            string[] parts = auth.Split('/');
            Assert.Equal(6, parts.Length);
            Assert.Equal("bce-auth-v1", parts[0]);
            Assert.Equal("test-access-key", parts[1]);
            Assert.True(DateTime.TryParseExact(parts[2], "yyyy-MM-dd\\THH:mm:ss\\Z", null, System.Globalization.DateTimeStyles.None, out _));
            Assert.Equal("600", parts[3]);
            Assert.Equal("", parts[4]);

            string prefix = string.Join("/", parts, 0, 4);
            string signingKey = Hmac("test-secret-key", prefix);
            // The canonical request has the method, then the path with the key percent-encoded and
            // its slashes kept, then an empty query line, then the headers with encoded values.
            string canonical = "GET\n/v1/bk1/dir%20one/%E8%AF%BE%E4%BB%B6%20%5B1%5D.mp4\n\n"
                + "content-type:application%2Fjson%3B%20charset%3Dutf-8\nhost:bj.bcebos.com";
            Assert.Equal(Hmac(signingKey, canonical), parts[5]);
        }

        [Fact]
        public void NormalizeEncodesSpacesBracketsAndNonAscii()
        {
            const string key = "课件 [1](a)/x~y.mp4";
            // normalize encodes the slash as %2F, while normalizePath keeps it; both leave the
            // tilde as it is.
            Assert.Equal("%E8%AF%BE%E4%BB%B6%20%5B1%5D%28a%29%2Fx~y.mp4", HttpUtils.normalize(key));
            Assert.Equal("%E8%AF%BE%E4%BB%B6%20%5B1%5D%28a%29/x~y.mp4", HttpUtils.normalizePath(key));
        }
    }
}
