// Stands in for ChromeWebBrower's WebBrowser (a Chromium browser control for WPF; not in the tree,
// not served): a plain host that renders nothing and runs no scripts. It shows the address it is
// sent to and reports the load after Url's setter returns, as a browser does (OnInitializedChanged);
// the page's own calls (full screen, questions handed back, close) never come.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ChromeWebBrower.Controls
{
    public class WebBrowser : ContentControl
    {
        private readonly TextBlock address = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) };
        private string url;

        public WebBrowser()
        {
            Content = address;
        }

        /// <summary>The page was loaded and is ready for scripts.</summary>
        public event EventHandler OnInitializedChanged;

        /// <summary>The page asked to be shown full screen.</summary>
        public event EventHandler OnFullscreenForm;

        public event EventHandler OnExitfullscreen;

        /// <summary>The page handed back imported questions; the sender is their HTML.</summary>
        public event EventHandler OnImportBackHtml;

        /// <summary>The page closed itself (window.close), after it saved.</summary>
        public event EventHandler OnWebScriptClosed;

        /// <summary>The page asked for questions from the teacher's question bank.</summary>
        public event EventHandler OnChoiceQuestion;

        /// <summary>The page asked to import questions written elsewhere.</summary>
        public event EventHandler OnImportQuestion;

        public string Url
        {
            get { return url; }
            set
            {
                url = value;
                address.Text = value;
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => OnInitializedChanged?.Invoke(this, EventArgs.Empty)));
            }
        }

        /// <summary>A script for the page: no page runs here.</summary>
        public void ExecuteScriptAsync(string script)
        {
        }
    }
}
