using System.Collections.Generic;
using veldaza.ResLibrary.Environment;
using veldaza.ResPlayer.Model;
using veldaza.ResPlayer.Player;

namespace veldaza.ResPlayer
{
    /// <summary>
    /// What the player's windows and controls share: the windows App opens, the package played and the
    /// file to encrypt again once another is opened.
    /// </summary>
    public static class Globals
    {
        public static MainWindow MainWindow;

        public static WindowMark WindowMark;

        /// <summary>The player area of the main window.</summary>
        public static ControlPlayer ControlPlayer;

        /// <summary>The package played last, and its type.</summary>
        public static CurrentSource Current_s;

        /// <summary>The video last closed, at the position it was closed.</summary>
        public static CurrentSource Current_One;

        /// <summary>The file played last, decrypted, that the next play encrypts again.</summary>
        public static string VideoFileEncrypt = "";

        /// <summary>The browser of the HTML5 packages, one for all of them.</summary>
        public static ChromeWebBrower.Controls.Html5WebBrowser html5WebBrowser;

        /// <summary>The files opened before, kept by the resource library (XmlClass).</summary>
        public static InitData Initdata
        {
            get { return veldaza.ResLibrary.Globals.initdata; }
        }

        /// <summary>Where packages are unzipped to be played, ending in "\".</summary>
        public static string appDataPathTemp = veldaza.ResLibrary.Globals.appCachePath + "\\Temp\\";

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
            new KeyValuePair<MediaType, string>(MediaType.Pdf, ".pdf"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".doc"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".docx"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".xls"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".xlsx"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".ppt"),
            new KeyValuePair<MediaType, string>(MediaType.Document, ".pptx"),
            new KeyValuePair<MediaType, string>(MediaType.Other, ".zip")
        };
    }
}
