using System;
using System.IO;
using System.Windows.Controls;
using veldaza.ResPlayer.Model;

namespace veldaza.ResPlayer.Player
{
    /// <summary>
    /// The Unity player, one for all scenes: shows a Unity scene (.unity3d) through the Unity Web
    /// Player, the plug-in that the resource library installs (InitUnity), in a page written for it.
    /// </summary>
    public class ControlU3D : UserControl, IPlayer
    {
        const string Page = "<html><body style=\"margin:0;overflow:hidden\">"
            + "<object classid=\"clsid:444785F1-DE89-4295-863A-D46C3A781394\" width=\"100%\" height=\"100%\"><param name=\"src\" value=\"{0}\" />"
            + "<embed src=\"{0}\" type=\"application/vnd.unity\" width=\"100%\" height=\"100%\" /></object></body></html>";

        private static ControlU3D control;
        private readonly WebBrowser browser = new WebBrowser();

        private ControlU3D()
        {
            Content = browser;
        }

        public static ControlU3D Create()
        {
            return control ?? (control = new ControlU3D());
        }

        public ControlU3D SetPath(string path)
        {
            Directory.CreateDirectory(Globals.appDataPathTemp);
            string page = Globals.appDataPathTemp + System.IO.Path.GetFileName(path) + ".html";
            File.WriteAllText(page, string.Format(Page, new Uri(path).AbsoluteUri));
            browser.Navigate(new Uri(page));
            return this;
        }

        public void playerEncrypt(CurrentSource model)
        {
        }

        public void Disposed()
        {
            browser.Navigate("about:blank");
        }
    }
}
