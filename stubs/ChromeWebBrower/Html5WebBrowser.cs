// Stands in for ChromeWebBrower's Html5WebBrowser (an HTML5 page viewer over CefSharp, not served):
// a WPF control that hosts the CefSharp stand-in's browser and loads the page it is given.
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using CefSharp;
using CefSharp.WinForms;

namespace ChromeWebBrower.Controls
{
    public class Html5WebBrowser : UserControl
    {
        private ChromiumWebBrowser browser = new ChromiumWebBrowser();

        public Html5WebBrowser(string url)
        {
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(new CefSettings());
            }
            Content = new WindowsFormsHost { Child = browser };
            GotoUrl(url);
        }

        public void GotoUrl(string url)
        {
            browser.Load(url);
        }

        public void Close()
        {
            Content = null;
            browser.Dispose();
        }
    }
}
