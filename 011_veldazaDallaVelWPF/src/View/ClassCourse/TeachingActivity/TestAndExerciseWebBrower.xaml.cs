using System;
using System.Windows;
using Newtonsoft.Json;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// The platform's web pages inside the client: the exercise editor, reports and work orders.
    /// ShowWebBrowerDialog shows one modally; IsWebClosed then tells whether the page closed itself
    /// (it does so after saving) rather than the user closing the window. While the editor is open,
    /// its requests for questions from the bank or from an import run the given actions, whose
    /// windows hand their questions back through ResultChoiceQuestion and ResultQuesHtml.
    /// </summary>
    public partial class TestAndExerciseWebBrower : CustomerWindow
    {
        private static TestAndExerciseWebBrower current;

        private readonly Action choiceQuestion;
        private readonly Action importQuestion;
        private readonly string questionsJson;

        private TestAndExerciseWebBrower(string url, string title, Action choiceQuestion, Action importQuestion, string questionsJson)
        {
            InitializeComponent();
            Title = title;
            this.choiceQuestion = choiceQuestion;
            this.importQuestion = importQuestion;
            this.questionsJson = questionsJson;
            webBrowser.OnInitializedChanged += WebBrowser_OnInitializedChanged;
            webBrowser.OnFullscreenForm += (s, e) => { WindowState = WindowState.Maximized; CaptionHeight = 0; };
            webBrowser.OnExitfullscreen += (s, e) => { WindowState = WindowState.Normal; CaptionHeight = 40; };
            webBrowser.OnWebScriptClosed += (s, e) => { IsWebClosed = true; Close(); };
            webBrowser.OnChoiceQuestion += (s, e) => this.choiceQuestion?.Invoke();
            webBrowser.OnImportQuestion += (s, e) => this.importQuestion?.Invoke();
            webBrowser.Url = url;
        }

        /// <summary>True when the last page shown closed itself.</summary>
        public static bool IsWebClosed { get; private set; }

        public static void ShowWebBrowerDialog(string url, string title, Action choiceQuestion = null, Action importQuestion = null, string questionsJson = null)
        {
            IsWebClosed = false;
            var window = new TestAndExerciseWebBrower(url, title, choiceQuestion, importQuestion, questionsJson);
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                window.Owner = Application.Current.MainWindow;
            }
            current = window;
            try
            {
                window.ShowDialog();
            }
            finally
            {
                current = null;
            }
        }

        /// <summary>Hands the questions chosen from the bank (JSON) to the open editor.</summary>
        public static void ResultChoiceQuestion(string json)
        {
            current?.webBrowser.ExecuteScriptAsync("resultChoiceQuestion(" + json + ")");
        }

        /// <summary>Hands imported questions (HTML) to the open editor.</summary>
        public static void ResultQuesHtml(string html)
        {
            current?.webBrowser.ExecuteScriptAsync("resultQuesHtml(" + JsonConvert.SerializeObject(html) + ")");
        }

        /// <summary>Closes the open page, if any.</summary>
        public static void CloseWindows()
        {
            current?.Close();
        }

        /// <summary>Questions picked before the editor opened go to it once it has loaded.</summary>
        private void WebBrowser_OnInitializedChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(questionsJson))
            {
                webBrowser.ExecuteScriptAsync("resultChoiceQuestion(" + questionsJson + ")");
            }
        }
    }
}
