// Stands in for ChromeWebBrower's WebBrowser (a Chromium browser control for WPF; not in the tree,
// not served): a plain host that renders nothing. It shows the address it is sent to, reports the
// load after Url's setter returns, as a browser does (OnInitializedChanged), keeps the scripts the
// client runs in the page, and raises the page's calls (Page) as its events.
using System;
using System.Collections.Generic;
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
            Page = new PageScript(this);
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

        /// <summary>The object page scripts call, as the Chromium wrapper registers it for them.</summary>
        public PageScript Page { get; }

        /// <summary>The scripts the client ran in the page, in order.</summary>
        public List<string> Scripts { get; } = new List<string>();

        public string Url
        {
            get { return url; }
            set
            {
                url = value;
                address.Text = value;
                Scripts.Clear();
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => OnInitializedChanged?.Invoke(this, EventArgs.Empty)));
            }
        }

        public void ExecuteScriptAsync(string script)
        {
            Scripts.Add(script);
        }

        /// <summary>What the page's scripts call on the client.</summary>
        public class PageScript
        {
            private readonly WebBrowser browser;

            internal PageScript(WebBrowser browser)
            {
                this.browser = browser;
            }

            public void fullscreen() => browser.OnFullscreenForm?.Invoke(browser, EventArgs.Empty);

            public void exitFullscreen() => browser.OnExitfullscreen?.Invoke(browser, EventArgs.Empty);

            public void importBackHtml(string html) => browser.OnImportBackHtml?.Invoke(html, EventArgs.Empty);

            public void close() => browser.OnWebScriptClosed?.Invoke(browser, EventArgs.Empty);

            public void choiceQuestion() => browser.OnChoiceQuestion?.Invoke(browser, EventArgs.Empty);

            public void importQuestion() => browser.OnImportQuestion?.Invoke(browser, EventArgs.Empty);
        }
    }
}
