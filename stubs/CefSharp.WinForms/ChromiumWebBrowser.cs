// Stands in for CefSharp.WinForms' ChromiumWebBrowser (a Chromium browser control, not served
// here): a plain control that renders nothing. It keeps the address it is sent to and the .NET
// objects registered for page scripts, and reports each load as a status message.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control
    {
        public event EventHandler<StatusMessageEventArgs> StatusMessage;

        public string Address { get; private set; }

        /// <summary>The objects page scripts reach by name, with their binding options.</summary>
        public Dictionary<string, Tuple<object, BindingOptions>> JsObjects { get; } = new Dictionary<string, Tuple<object, BindingOptions>>();

        public void Load(string url)
        {
            Address = url;
            Text = url;
            StatusMessage?.Invoke(this, new StatusMessageEventArgs(url));
        }

        public void RegisterJsObject(string name, object objectToBind, BindingOptions options = null)
        {
            JsObjects[name] = Tuple.Create(objectToBind, options ?? new BindingOptions());
        }
    }
}
