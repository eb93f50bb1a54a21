/*
 * Holds process-wide settings and session state as static members. Settings are read once from the
 * application's appSettings when the type is first used, and several endpoint URLs are derived
 * from NewUrl. Login state such as LoginUser, RoleType and the auto-login credentials is set by
 * other code and read here by ApiCore, for example for the bearer token. UserDataPath is the root
 * under which LocalConfigInfo places its download folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.Serialization.Json;
using System.Windows;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.Core
{
    public class Globals
    {
        #region 阿里云OSS
        public static readonly string AccessKeyId = ConfigurationManager.AppSettings["AccessKeyId"];

        public static readonly string AccessKeySecret = ConfigurationManager.AppSettings["AccessKeySecret"];

        public static readonly string Endpoint = ConfigurationManager.AppSettings["Endpoint"];

        public static readonly string ProxyHost = ConfigurationManager.AppSettings["ProxyHost"];

        public static readonly string ProxyPassword = ConfigurationManager.AppSettings["ProxyPassword"];

        public static readonly string ProxyPort = ConfigurationManager.AppSettings["ProxyPort"];

        public static readonly string ProxyUser = ConfigurationManager.AppSettings["ProxyUser"];

        public static readonly string SocketIP = ConfigurationManager.AppSettings["SocketIP"];
        /// <summary>
        /// Convert.ToInt32 gives 0 when the key is missing, but throws FormatException for
        /// non-numeric text. That would fail the type initializer.
        /// </summary>
        public static readonly int SocketPort = Convert.ToInt32(ConfigurationManager.AppSettings["SocketPort"]);
        public static readonly string Url = ConfigurationManager.AppSettings["Url"];



        public static readonly string BucketName = ConfigurationManager.AppSettings["Bucket"];
        #endregion

        public static readonly string NewUrl = ConfigurationManager.AppSettings["NewUrl"];
        public static readonly string PingUrl = ConfigurationManager.AppSettings["PingUrl"];
        public static readonly string DownUrl = ConfigurationManager.AppSettings["DownUrl"];
        /// <summary>
        /// Static field initializers run in textual order, so NewUrl must stay declared above every
        /// URL built from it.
        /// </summary>
        public static readonly string ForgetPwdUrl = NewUrl + "viraccount/ForgetPwd";
        public static readonly string RegisterUrl = NewUrl + "viraccount/register";


        /// <summary>
        /// A format template: {0} and {1} are filled with the ent id and user id, and CourseEditUrl
        /// adds the course id as {2}.
        /// </summary>
        public static readonly string CourseAddUrl = NewUrl + "opencourse/createcourse?entid={0}&userid={1}";
        public static readonly string CourseEditUrl = NewUrl + "opencourse/createcourse?entid={0}&userid={1}&courseid={2}";
        public static readonly string StudentEditUrl = NewUrl + "opencourse/CourseStudents?courseid={0}";
        public static readonly string StudentManage = NewUrl + "Account/ClientLogin?token={0}&type=studentmanage";

        /// <summary>
        /// A missing SkipGuide key makes ToLower throw, so the first use of Globals fails with a
        /// TypeInitializationException. Any case of "true" turns the flag on.
        /// </summary>
        public static readonly bool IsSkip = ConfigurationManager.AppSettings["SkipGuide"].ToLower() == "true";

        public static string LocalMacAddress { get; set; }
        public static readonly String UserDataPath;

        static Globals()
        {
            // The folder name is appended directly to BaseDirectory, which normally ends with a
            // separator, and no separator is added here.
            UserDataPath = AppDomain.CurrentDomain.BaseDirectory + "calnorex";
        }
        public static bool IsSwitchAccount { get; set; } = false;

        public static List<string> SoftDogProductCodeList { get; set; } = new List<string>();

        public static UserModel LoginUser { get; set; }

        public static int RoleType { get; set; }

        /// <summary>
        /// Synchronized wraps each single call in a lock, but enumerating the list is not covered,
        /// so callers must lock SyncRoot while iterating.
        /// </summary>
        public static ArrayList WorkerSocketList = ArrayList.Synchronized(new ArrayList());

        public static String AutoUserName { get; set; }

        public static String AutoPassWord { get; set; }

    }
}
