using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Text;
using veldaza.ResLibrary.Environment;
using veldaza.ResLibrary.Interface;
using veldaza.ResLibrary.Model;

namespace veldaza.ResLibrary
{
    /// <summary>
    /// The state the resource library shares with the program that hosts it (the PowerPoint add-in,
    /// the player): addresses from the host's App.config, the login, the cache paths, the resource
    /// key and the device licence fields. The host may change any of them before use.
    /// </summary>
    public static class Globals
    {
        public delegate void OnEvented(object sender, string args);

        /// <summary>Asked before an item is removed; false keeps it.</summary>
        public delegate bool OnDeleteing();

        public delegate void OnPlay(IResExtend resExtend);

        public delegate void OnDownloading(object sender, double Process, long ReadLength);

        public delegate void OnDownloadStatusChanged(object sender, DownloadStatus Status);

        /// <summary>The public API (api/PublicApi/*, api/PlayerAuthorize/*), ending in "/".</summary>
        public static string WebApiAddress = ConfigurationManager.AppSettings["WebApiAddress"];

        /// <summary>The platform API (api/Account/*, api/DallaVel/*), ending in "/".</summary>
        public static string WebApiAddress2 = ConfigurationManager.AppSettings["WebApiAddress2"];

        /// <summary>Milliseconds a web API request may take.</summary>
        public static int Timeout = 30000;

        public static string appCachePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Calnorex\\DallaVel\\Cache";

        /// <summary>The list of resources opened before (XmlClass).</summary>
        public static string historyXml = appCachePath + "\\History.dat";

        public static class Config
        {
            /// <summary>Where downloaded resources go.</summary>
            public static string CachePath = appCachePath + "\\Resources";
        }

        /// <summary>The key of the older resource encryption (SouceLoad, Security).</summary>
        public static byte[] SECURITY = Encoding.ASCII.GetBytes("veldaza.ResLibrary.SouceLoad.Key");

        public static bool IsExit = false;

        public static CustomerApiVEJGCloudModel LoginInfo;

        public static LoginResult LoginUser2;

        public static string UserId;

        public static InitData initdata = new InitData();

        /// <summary>The media type of each file extension (with its dot, lower case).</summary>
        public static List<KeyValuePair<MediaType, string>> MediaElementType = new List<KeyValuePair<MediaType, string>>
        {
            new KeyValuePair<MediaType, string>(MediaType.Flash, ".swf"),
            new KeyValuePair<MediaType, string>(MediaType.U3d, ".unity3d"),
            new KeyValuePair<MediaType, string>(MediaType.Video, ".mp4"),
            new KeyValuePair<MediaType, string>(MediaType.Video, ".avi"),
            new KeyValuePair<MediaType, string>(MediaType.Picture, ".png"),
            new KeyValuePair<MediaType, string>(MediaType.Picture, ".jpg"),
            new KeyValuePair<MediaType, string>(MediaType.Picture, ".bmp"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".pdf"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".doc"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".docx"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".xls"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".xlsx"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".ppt"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".pptx"),
            new KeyValuePair<MediaType, string>(MediaType.Other, ".zip")
        };

        /// <summary>The public major tree.</summary>
        public static ObservableCollection<VECMajorViewInfo> vecMajorViewList = new ObservableCollection<VECMajorViewInfo>();

        /// <summary>The majors of the logged-in user's enterprise.</summary>
        public static ObservableCollection<VECMajorViewInfo> vecPrivateMajorViewList = new ObservableCollection<VECMajorViewInfo>();

        #region 设备授权
        public static string MacAddress;

        public static string MotherBoardId;

        /// <summary>MD5 of MacAddress and MotherBoardId: the device code, and the key of the newer encryption.</summary>
        public static string AuthCode;

        /// <summary>The licence number the server gave this device; empty when it has none.</summary>
        public static string AuthNumber;

        public static bool AuthValid;

        public static string ComputerUser = System.Environment.UserName;
        #endregion

        public static readonly string SHOW_TITLE = "提示";
    }
}
