// Stands in for CefSharp (the Chromium browser host, not served here): the types of its
// JavaScript binding and its status messages.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>How the members of a registered .NET object are named to page scripts.</summary>
    public class BindingOptions
    {
        public bool CamelCaseJavascriptNames { get; set; } = true;
    }

    /// <summary>A script function handed to a bound .NET method, called back with arguments.</summary>
    public interface IJavascriptCallback : IDisposable
    {
        Task ExecuteAsync(params object[] parms);
    }

    public class StatusMessageEventArgs : EventArgs
    {
        public StatusMessageEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
