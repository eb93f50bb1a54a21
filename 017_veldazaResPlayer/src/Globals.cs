using System.Collections.Generic;
using System.Linq;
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

        /// <summary>The media type of each file extension: the resource library's, with PDF played here.</summary>
        public static List<KeyValuePair<MediaType, string>> MediaElementType = veldaza.ResLibrary.Globals.MediaElementType
            .Select(p => new KeyValuePair<MediaType, string>(p.Value == ".pdf" ? MediaType.Pdf : (MediaType)(int)p.Key, p.Value)).ToList();
    }
}
