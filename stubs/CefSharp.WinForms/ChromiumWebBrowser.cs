// Stands in for CefSharp.WinForms' ChromiumWebBrowser (a Chromium browser control, not served
// here): a plain control that renders nothing and runs no page scripts. It shows the address it
// is sent to and reports each load as a status message.
using System;
using System.Threading;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control
    {
        public event EventHandler<StatusMessageEventArgs> StatusMessage;

        public void Load(string url)
        {
            Text = url;
            // As the browser it stands for, the load is reported after Load returns: through the
            // caller's message loop when it has one, else from a worker thread.
            (SynchronizationContext.Current ?? new SynchronizationContext()).Post(_ => StatusMessage?.Invoke(this, new StatusMessageEventArgs(url)), null);
        }

        public void RegisterJsObject(string name, object objectToBind, BindingOptions options = null)
        {
            // No page runs scripts here, so nothing calls the object.
        }
    }
}
