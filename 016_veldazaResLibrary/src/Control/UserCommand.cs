/*
 * Signs a user in to two web APIs, then sends authenticated resource requests. Login must succeed
 * first. It stores the first API's login info, the second API's bearer token and the user id in
 * Globals, sets the encryption flag and loads the private major view list. UploadModel reads all
 * of these values for its headers. Several endpoints reply with a JSON string holding base64 text,
 * which is unquoted and then decoded to UTF-8. The start time, end time and duration of each
 * logged request are written to the log.
 */
namespace veldaza.ResLibrary.Control
{
    using veldaza.ResLibrary.Model;
    using veldaza.Communication;
    using Newtonsoft.Json;
    using System;
    using System.IO;
    using System.Net;
    using System.Runtime.Serialization.Json;
    using System.Text;

    public static class UserCommand
    {
        /// <summary>
        /// Returns true only when every step completes. Returns false when either login reply
        /// deserializes to null. Any other failure is rethrown to the caller, including an Error
        /// reply and a network error.
        /// </summary>
        public static bool Login(string username, string password)
        {
            try
            {
                string uriString = string.Format(Globals.WebApiAddress + "api/PublicApi/VEJGCloudAppLogin", new object[0]);
                string uriAddress = string.Empty;
                DateTime now = DateTime.Now;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uriString);
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                // Serialized with DataContractJsonSerializer, so the JSON keys are the property
                // names username and password.
                string str3 = ObjectToJson(new AppLoginModel() { username = username, password = password });
                byte[] bytes = Encoding.UTF8.GetBytes(str3);
                request.GetRequestStream().Write(bytes, 0, bytes.Length);
                using (Stream responseStream = request.GetResponse().GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(responseStream))
                    {
                        string strLogin = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadToEnd().Replace("\"", "")));
                        // "Error": is 8 characters long, so the message starts right after the
                        // key. Braces and quotes are then removed, so {"Error":"wrong input"}
                        // becomes the message wrong input.
                        if (strLogin.IndexOf("\"Error\":") > 0)
                        {
                            throw new Exception(strLogin.Substring(strLogin.IndexOf("\"Error\":") + 8).Replace("}", "").Replace("\"", ""));
                        }

                        // Without an Error key, the decoded text is read as the customer model.
                        // Its SId, UserId and UserIdForHead later fill UploadModel's headers.
                        Globals.LoginInfo = JsonConvert.DeserializeObject<CustomerApiVEJGCloudModel>(strLogin);
                    }
                }
                DateTime time2 = DateTime.Now;
                Common.SaveLog(string.Format("Request \tStartTime:{0},\tEndTime:{1},\tTimeLength:{2}\tUrl:{3}", new object[] { now.ToString("yyyy-MM-dd HH:mm:ss fff"), time2.ToString("yyyy-MM-dd HH:mm:ss fff"), (time2 - now).TotalSeconds, uriString }));




                // The second API authenticates with the same credentials under the tenancy
                // Default.
                LoginModel model = new LoginModel()
                {
                    UsernameOrEmailAddress = username,
                    Password = password,
                    TenancyName = "Default"
                };

                uriAddress = string.Format( Globals.WebApiAddress2 + "api/Account/Authenticate", new object[0]); 
                HttpWebRequest request2 = (HttpWebRequest) WebRequest.Create(uriAddress);
                request2.Method = "POST";
                request2.ContentType = "application/json; charset=utf-8";
                // UploadModel sends the same ClientType value 4.
                request2.Headers.Add("ClientType", "4");
                str3 = ObjectToJson(model);
                byte[] buffer2 = Encoding.UTF8.GetBytes(str3);
                request2.GetRequestStream().Write(buffer2, 0, buffer2.Length);
                using (Stream stream2 = request2.GetResponse().GetResponseStream())
                {
                    using (StreamReader reader2 = new StreamReader(stream2))
                    {
                        // This reply is plain JSON, not base64. Its result field becomes the
                        // bearer token in later requests.
                        Globals.LoginUser2 = JsonConvert.DeserializeObject<LoginResult>(reader2.ReadToEnd());
                    }
                }


                // Checked only after both logins, so a null first reply still results in the
                // second request being sent.
                if ((Globals.LoginInfo == null)||(Globals.LoginUser2==null))
                {
                    return false;
                }


                uriAddress = string.Format("{0}api/Account/GetCurrentAbpUser",
                                     Globals.WebApiAddress2);
                // The reply is discarded; only the request itself is made.
                WebApiRequest reqq = new WebApiRequest();
                reqq.GetJsonString(uriAddress);


                uriAddress = string.Format(Globals.WebApiAddress2 + "api/Account/GetCurrentUserId", new object[0]);
                HttpWebRequest request3 = (HttpWebRequest) WebRequest.Create(uriAddress);
                request3.Method = "GET";
                request3.ContentType = "application/json; charset=utf-8";
                // Needs the token from the Authenticate step, which is why this request comes
                // after it.
                request3.Headers.Add("Authorization", "Bearer " + Globals.LoginUser2.result);

                using (Stream stream3 = request3.GetResponse().GetResponseStream())
                {
                    using (StreamReader reader3 = new StreamReader(stream3))
                    {
                        byte[] buffer3 = Convert.FromBase64String(reader3.ReadToEnd().Replace("\"", ""));
                        // The decoded text is stored as it is, and UploadModel sends it in the
                        // userId header.
                        Globals.UserId = Encoding.UTF8.GetString(buffer3);
                    }
                }


                ////获取是否加密
                uriAddress = string.Format(Globals.WebApiAddress2 + "api/Account/GetCurrentAbpUser4IsEncryption", new object[0]);
                HttpWebRequest request4 = (HttpWebRequest)WebRequest.Create(uriAddress);
                request4.Method = "GET";
                request4.ContentType = "application/json; charset=utf-8";
                request4.Headers.Add("Authorization", "Bearer " + Globals.LoginUser2.result);
                using (Stream stream4 = request4.GetResponse().GetResponseStream())
                {
                    using (StreamReader reader4 = new StreamReader(stream4))
                    {
                        byte[] buffer4 = Convert.FromBase64String(reader4.ReadToEnd().Replace("\"", ""));
                        string str5 = Encoding.UTF8.GetString(buffer4);
                        // Only the text true, in any letter case, turns encryption on; any other
                        // reply turns it off.
                        EncryGlobals.GetInstance().IsEncryption=  ((str5.ToLower() == "true") ? true : false);
                    }
                }


                // Runs after the token and user id are set. Failures inside it are logged and do
                // not change Login's result.
                LoadTree(0);


                return true;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// DataContractJsonSerializer writes UTF-8, so the whole stream is rewound to position 0,
        /// copied into a byte array and decoded as UTF-8.
        /// </summary>
        private static string ObjectToJson(object obj)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, obj);
            byte[] bytes = new byte[stream.Length];
            stream.Position = 0L;
            stream.Read(bytes, 0, (int)stream.Length);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Fetches the private major view JSON and loads it into the global lists. A failed fetch
        /// is logged and leaves json empty. Non-empty JSON is merged into vecPrivateMajorViewList.
        /// Empty JSON is instead written to the cache file vecMajorViewListPrivate.dat and pushed
        /// into vecMajorViewList. MaxUpdateTime fills the URL pattern's second argument, after the
        /// fixed 0.
        /// </summary>
        private static void LoadTree(object MaxUpdateTime)
        {

            string json = "";
         
            try
            {
                json= VECMajorViewInfo.GetMyJson(0, new WebApiRequest(),
                 string.Format(VECMajorViewInfo._PrivateApi_Major_SubMember, 0, MaxUpdateTime));

            }
            catch (Exception e)
            {
                Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", e.Message, e.StackTrace));
            }

            try
            {
                if (json != "")
                {
                    LocalCache.UpdatePushToList(json, Globals.vecPrivateMajorViewList);

                }
                else
                {
                    try
                    {
                        LocalCache.CacheJson("vecMajorViewListPrivate.dat", json);
                    }
                    catch (Exception e)
                    {
                        Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", e.Message, e.StackTrace));
                    } 
                    LocalCache.PushDataList(Globals.vecMajorViewList, json);

                }
            }
            catch (Exception e)
            {
                Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", e.Message, e.StackTrace));
            }
        }
      
        /// <summary>
        /// Sends a GET request with no body.
        /// </summary>
        public static bool UploadModel(string Address, string ResourceID = "")
        {
            return UploadModel(Address, "GET", null, ResourceID);
        }

        /// <summary>
        /// Sends Info as the JSON body of a POST request.
        /// </summary>
        public static bool UploadModel(string Address, object Info, string ResourceID = "")
        {
            return UploadModel(Address, "POST", Info, ResourceID);
        }

        /// <summary>
        /// Returns true once any success response is read; the response body itself is ignored. An
        /// error status raises WebException. Its response body is logged and rethrown as the
        /// message of a plain Exception. The timing log in finally is written in both cases. Login
        /// must have filled Globals.LoginInfo, LoginUser2 and UserId; if any is null, the header
        /// lines throw.
        /// </summary>
        private static bool UploadModel(string Address, string Method, object Info, string ResourceID = "")
        {
            string responseBody = "";

            string uriString = string.Format(Address, new object[0]);

            DateTime now = DateTime.Now;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uriString);
            request.Method = Method;
            request.ContentType = "application/json; charset=utf-8";
            request.Headers.Add("sid", Globals.LoginInfo.SId);
            request.Headers.Add("uid", Globals.LoginInfo.UserId.ToString());

            request.Headers.Add("Authorization", "Bearer " + Globals.LoginUser2.result);
            request.Headers.Add("userId", Globals.UserId.ToString());
            
            request.Headers.Add("ClientType", "4");

            request.Headers.Add("UserIdForHead", Globals.LoginInfo.UserIdForHead.ToString());
            // With the default ResourceID, the OptionId header is sent empty.
            request.Headers.Add("OptionId", ResourceID.ToString());
            if (Info != null)
            {
                // Uses Newtonsoft serialization here, unlike the DataContract serializer used for
                // the login bodies.
                string bodyString = Newtonsoft.Json.JsonConvert.SerializeObject(Info);
                byte[] bytes = Encoding.UTF8.GetBytes(bodyString);
                request.GetRequestStream().Write(bytes, 0, bytes.Length);
            }
            try
            {
                using (Stream responseStream = request.GetResponse().GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(responseStream))
                    {
                        string strLogin = reader.ReadToEnd();
                        return true;
                        
                    }
                }
            }
            catch (WebException we)
            {
                // If the exception carries no response, reading it fails and the inner catch hides
                // that failure. The thrown message is then the empty responseBody.
                try
                {
                    using (Stream responseStream = we.Response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(responseStream))
                        {
                            responseBody = reader.ReadToEnd();
                            Common.SaveLog(string.Format("\r\nError:{0},\r\nType:{1},\r\nMessage:{2},\r\nStackTrace:{3}", new object[]{
                                                                                                                                        Address,
                                                                                                                                        Info==null?"":Info.GetType().ToString(),
                                                                                                                                        responseBody,
                                                                                                                                        we.StackTrace}));
                        }
                    }
                }
                catch { }
                throw new Exception(responseBody);
            }
            finally
            {

                DateTime time2 = DateTime.Now;
                Common.SaveLog(string.Format("Request \tStartTime:{0},\tEndTime:{1},\tTimeLength:{2}\tUrl:{3}", new object[] { now.ToString("yyyy-MM-dd HH:mm:ss fff"), time2.ToString("yyyy-MM-dd HH:mm:ss fff"), (time2 - now).TotalSeconds, uriString }));

            }
        }


        /// <summary>
        /// Body of the first login request; the lowercase property names become its JSON keys.
        /// </summary>
        public class AppLoginModel
        {
            public string username {get;set;}            
            public string password { get; set; }
                        
        }
        /// <summary>
        /// Body of the Authenticate request sent to the second API.
        /// </summary>
        public class LoginModel
        {
            public string TenancyName { get; set; }
            public string UsernameOrEmailAddress { get; set; }
            public string Password { get; set; }
           
        
        }

    }
}
