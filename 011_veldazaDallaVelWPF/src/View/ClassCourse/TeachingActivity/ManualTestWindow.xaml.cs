/*
 * Hosts the manual test dialog, which holds a tab control opened at the requested tab and a web
 * browser that loads the question import page under TerminalPool.WebApiAddress2. On Loaded, the
 * browser's events are wired before its Url is set. Fullscreen requests maximize the window and
 * hide its caption, exiting fullscreen restores both, and initialization sizes the browser to the
 * grid. When the page sends back question HTML, the HTML is handed to
 * TestAndExerciseWebBrower.ResultQuesHtml and the window closes.
 */
using veldaza.DallaVel.WPF.View.QuestionBank;
using veldaza.UILibrary.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// ManualTestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ManualTestWindow : CustomerWindow
    {
        public ManualTestWindow(int _tabSelectedIndex=0)
        {
            url = string.Format("{0}/openexercise/ImportInter", veldaza.Communication.TerminalPool.WebApiAddress2);
            InitializeComponent();
            //默认选中
            tabControl.SelectedIndex = _tabSelectedIndex;

            double x = System.Windows.SystemParameters.WorkArea.Width;//得到屏幕工作区域宽度
            double y = System.Windows.SystemParameters.WorkArea.Height;//得到屏幕工作区域高度
            // The window starts 300 wide and 100 high smaller than the screen work area rather
            // than maximized; a 1920 by 1040 work area gives 1620 by 940.
            this.Width = x-300; //当前窗体的类型没有马上最大化
            this.Height = y-100;

            this.Closing += TestAndExerciseWebBrower_Closing;

            //显示最大化
            this.MaximizedVisibility = Visibility.Visible;
            //显示最小化
            this.MinimizedVisibility = Visibility.Visible;

            this.Loaded += ManualTestWindow_Loaded;

        }



        private void ManualTestWindow_Loaded(object sender, RoutedEventArgs e)
        {
            choiceControl.munualWindow = this;

            webBrowser.OnInitializedChanged += WebBrowser_OnInitializedChanged;

            webBrowser.OnFullscreenForm += WebBrowser_OnFullscreenForm;

            webBrowser.OnExitfullscreen += WebBrowser_OnExitfullscreen;

            webBrowser.OnImportBackHtml += WebBrowser_OnImportBackHtml;

            webBrowser.OnWebScriptClosed += (object sender1, EventArgs e1) => { };//不需要处理

            // Assigned after every handler is attached so that events raised while the page loads
            // are not missed.
            webBrowser.Url = url;
        }

        /// <summary>
        /// 接收网页导入返回的试题html
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebBrowser_OnImportBackHtml(object sender, EventArgs e)
        {
            // The HTML arrives as the sender; a null, empty or non-string sender leaves the window
            // open.
            string quesHtml = sender as string;
            if (!string.IsNullOrEmpty(quesHtml))
            {
                TestAndExerciseWebBrower.ResultQuesHtml(quesHtml);
                this.Close();
            }
        }

        private void TestAndExerciseWebBrower_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void WebBrowser_OnExitfullscreen(object sender, EventArgs e)
        {
            this.WindowState = WindowState.Normal;
            this.CaptionHeight = 40;
        }

        private void WebBrowser_OnFullscreenForm(object sender, EventArgs e)
        {

            this.WindowState = WindowState.Maximized;
            // A caption height of 0 gives the page the whole maximized window; exiting fullscreen
            // restores the usual 40.
            this.CaptionHeight = 0;
        }

        private void WebBrowser_OnInitializedChanged(object sender, EventArgs e)
        {
            this.webBrowser.Height = this.grid.Height;
            this.webBrowser.Width = this.grid.Width;
        }

        public void CloseWindows()
        {
        }


        private string url { get; set; }

    }
}
