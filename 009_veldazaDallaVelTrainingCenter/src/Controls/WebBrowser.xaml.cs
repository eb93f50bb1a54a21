/*
 * Wraps a CefSharp ChromiumWebBrowser with a loadingWait overlay, driven by the Url dependency
 * property. Each Url change shows the overlay and loads the page. The first change also registers
 * the JavaScript bridge and a StatusMessage handler that hides the overlay.
 */
using CefSharp.WinForms;
using GalaSoft.MvvmLight.Threading;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.Controls
{
    /// <summary>
    /// WebBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowser : UserControl
    {
        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.Register("Url", typeof(string), typeof(WebBrowser), new FrameworkPropertyMetadata("", UrlPropertyChangedCallback));

        public WebBrowser()
        {
            InitializeComponent();
            // DispatcherHelper is initialized here on the UI thread, which CheckBeginInvokeOnUI in
            // Browser_StatusMessage relies on.
            DispatcherHelper.Initialize();
        }

        public string Url
        {
            get { return (string)this.GetValue(UrlProperty); }
            set { this.SetValue(UrlProperty, value); }
        }

        private static void Browser_StatusMessage(object sender, CefSharp.StatusMessageEventArgs e)
        {
            ChromiumWebBrowser webBrowser = (ChromiumWebBrowser)sender;
            WebBrowser main = webBrowser.Tag as WebBrowser;
            // StatusMessage may be raised off the UI thread, so the overlay is hidden through the
            // dispatcher. Any status message hides it.
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                main.loadingWait.Visibility = Visibility.Collapsed;
            });
        }

        private static void UrlPropertyChangedCallback(object sender, DependencyPropertyChangedEventArgs args)
        {
            WebBrowser browser = (WebBrowser)sender;
            browser.loadingWait.Visibility = Visibility.Visible;
            browser.browser.Load(browser.Url);
            // Tag serves both as a once-only flag and as the way the static handler finds this
            // control from its sender.
            if (browser.browser.Tag == null)
            {
                browser.browser.RegisterJsObject("googleBrowser", new ScriptCallbackManager(), new CefSharp.BindingOptions { CamelCaseJavascriptNames = false });
                browser.browser.Tag = browser;
                browser.browser.StatusMessage += Browser_StatusMessage;
            }
        }
    }
}
