/*
 * Hosts the editor pages in a frame, choosing the first page from Globals.MainArgs and resetting
 * the static state that page reads (EvaluateMain.type and Path, Globals.evaluateViewModel, the
 * training view model) before navigating. Frame_OnNavigated reads the same EvaluateMain.type to
 * pick the title text. Closing prompts to save unsaved changes when there is no start argument,
 * and otherwise asks to confirm exit while ExitCode is 0. MessageHelper sends a string to another
 * window through the Win32 WM_COPYDATA message, finding the target by window title, process name
 * or process ID.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Shapes;
using MahApps.Metro.Controls;
using veldaza.CloudCude.Evaluate.Control;
using veldaza.DallaVel.WPF.Control;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Runtime.InteropServices;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// WindowMain.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMain : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// Read only in MetroWindow_Closing; any nonzero value lets the window close without the
        /// exit question.
        /// </summary>
        public static int ExitCode { get; set; }

        public WindowMain()
        {
            InitializeComponent();

            // Each start argument picks which editor page the frame opens; any other value,
            // including empty, leaves the frame on FirstNavigateUri.
            if (Globals.MainArgs == "jgs")  //小组测评
            {
                // type is static and is read again in Frame_OnNavigated, so it has to be set
                // before Navigate for the title to match: 4, 3 and 1 each select their own title,
                // and other values fall to a generic one.
                EvaluateMain.type = 4; //进入小组测评页面
                // Nulling the static view model and path opens the page with no earlier document
                // attached.
                Globals.evaluateViewModel = null;  //正常状态下的路径赋值
                EvaluateMain.Path = null;  

                frame.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"));
                this.spVisiblity.Visibility = Visibility.Visible;
            }
            else if (Globals.MainArgs == "jgw") //进入学生课堂测评
            {
                EvaluateMain.type = 1;
                Globals.evaluateViewModel = null;  //正常状态下的路径赋值
                EvaluateMain.Path = null;

                frame.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"));
                this.spVisiblity.Visibility = Visibility.Visible;
            }
            else if (Globals.MainArgs == "jge")  //进入互动页面
            {
                EvaluateMain.type = 3;
                Globals.evaluateViewModel = null;  //正常状态下的路径赋值
                EvaluateMain.Path = null;

                frame.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"));
                this.spVisiblity.Visibility = Visibility.Visible;
            }
            else if (Globals.MainArgs == "jgt")  //训练模块
            {           
                // The training view model is a single shared instance, so its title, path and list
                // are cleared by hand to drop content from any earlier use.
                PageTrainingViewModel.Instance.Title = null;
                PageTrainingViewModel.Instance.Path = null;
                PageTrainingViewModel.Instance.TrainingList.Clear();

                frame.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/PageTraining.xaml"));
                this.spVisiblity.Visibility = Visibility.Visible;
            }

            // Disabling the window closes it through LoginWindow_IsEnabledChanged.
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(LoginWindow_IsEnabledChanged);
            // Added on the frame, so every PreviewKeyDown from the hosted page tunnels through
            // Button_PreviewKeyDown before reaching its target.
            this.frame.AddHandler(PreviewKeyDownEvent, new RoutedEventHandler(Button_PreviewKeyDown));
        }

        private void Button_PreviewKeyDown(object sender, RoutedEventArgs e)
        {
            // Types are compared by short name, so only key presses whose source is one of these
            // text or rich-text editors go on; for any other source, such as a focused button, the
            // key is marked handled in the preview phase and never reaches it.
            if (e.OriginalSource.GetType().Name != typeof(TextBox).Name 
                && e.OriginalSource.GetType().Name != typeof(RichTextBox).Name
                && e.OriginalSource.GetType().Name != typeof(MyRichTextBox).Name
                && e.OriginalSource.GetType().Name != typeof(RTFTextEditor).Name
                && e.OriginalSource.GetType().Name != typeof(MyTextBox).Name
                && e.OriginalSource.GetType().Name != typeof(MyNumericTextBox).Name
                && e.OriginalSource.GetType().Name != typeof(RTFTextEditor_lhb).Name)
            {
                e.Handled = true;
                return;
            }
        }

        void LoginWindow_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to disabled closes the window; re-enabling does nothing.
            if (((bool)e.NewValue) == false)
            {
                this.Close();
            }
        }
      
        private void Frame_OnNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Dispatches on the type name of the page just loaded; the training page and any other
            // page not named here take the default branch.
            switch (e.Content.GetType().Name)
            {
                case "PageStart":
                    WindowMainViewModel.Instance.LeftCommandVisibility = Visibility.Hidden;
                    break;
                case "EvaluateMain":
                    if (EvaluateMain.type==4)
                    {
                        this.tbTitle.Text = "创建测试模板";
                    }
                    else if (EvaluateMain.type == 3)
                    {
                        this.tbTitle.Text = "创建课堂互动模板";
                    }
                    else if(EvaluateMain.type==1)
                    {
                        this.tbTitle.Text = "创建练习模板";
                    }
                    else
                    {
                        this.tbTitle.Text =  "创建其他";
                    }
                    WindowMainViewModel.Instance.LeftCommandVisibility = Visibility.Visible;
                    this.spVisiblity.Visibility =Visibility.Visible;
                    break;
                default:
                    WindowMainViewModel.Instance.LeftCommandVisibility = Visibility.Visible;
                    this.spVisiblity.Visibility = Visibility.Visible;
                    this.tbTitle.Text = "创建小组测评模板";
                    break;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.textBox.Focus();
        }

        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Globals.MainArgs))
            {
                // Compared with the page's component path without the pack prefix; a source
                // matching neither case closes with no prompt.
                string url = frame.Source.ToString();
                string name = string.Empty;
                // Focus is moved off the current editor before IsChange and the view model are
                // read, so a binding that updates its source on lost focus has already pushed its
                // value.
                this.textBox.Focus();

                switch (url)
                {
                    case "veldaza.CloudCude.Evaluate;component/PageTraining.xaml":
                        if (Globals.IsChange) //页面发生变化时
                        {
                            // The prompt shows the file name of the current path, or a fixed label
                            // when the document has no path yet.
                            name = PageTrainingViewModel.Instance.Path == null ? "文档" : System.IO.Path.GetFileName(PageTrainingViewModel.Instance.Path);                           
                            MessageBoxResult messageBoxResult = MessageBox.Show(string.Format("是否将更改保存到 {0} ", name), "", MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);

                            // Yes saves: with no path the parameterless Saved() is used, otherwise
                            // Saved(path). If saving returns false the close is cancelled; on
                            // success the path goes to AddLocalFile. No closes without saving, and
                            // Cancel keeps the window open.
                            if (messageBoxResult == MessageBoxResult.Yes)
                            {
                                if (string.IsNullOrWhiteSpace(PageTrainingViewModel.Instance.Path))
                                {
                                    if (!PageTrainingViewModel.Instance.Saved())
                                    {
                                        e.Cancel = true;
                                        return;
                                    }
                                    WindowMainViewModel.Instance.AddLocalFile(PageTrainingViewModel.Instance.Path);
                                }
                                else
                                {
                                    if (!PageTrainingViewModel.Instance.Saved(PageTrainingViewModel.Instance.Path))
                                    {
                                        e.Cancel = true;
                                        return;
                                    }
                                    WindowMainViewModel.Instance.AddLocalFile(PageTrainingViewModel.Instance.Path);
                                }                                  
                            }
                            else if (messageBoxResult == MessageBoxResult.Cancel)
                            {
                                e.Cancel = true;
                                return;
                            }   
                        }
                        break;
                    case "veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml":
                        if (Globals.IsChange) //页面发生变化时
                        {
                            // Same flow as the training page, using the shared
                            // Globals.evaluateViewModel and its Path.
                            name = Globals.evaluateViewModel.Path == null ? "文档" : System.IO.Path.GetFileName(Globals.evaluateViewModel.Path);
                            MessageBoxResult messageBoxResult = MessageBox.Show(string.Format("是否将更改保存到 {0} ", name), "", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                            if (messageBoxResult == MessageBoxResult.Yes)
                            {
                                if (string.IsNullOrWhiteSpace(Globals.evaluateViewModel.Path))
                                {
                                    if (!Globals.evaluateViewModel.Saved())
                                    {
                                        e.Cancel = true;
                                        return;
                                    }
                                    WindowMainViewModel.Instance.AddLocalFile(Globals.evaluateViewModel.Path);
                                }
                                else
                                {
                                    if (!Globals.evaluateViewModel.Saved(Globals.evaluateViewModel.Path))
                                    {
                                        e.Cancel = true;
                                        return;
                                    }
                                    WindowMainViewModel.Instance.AddLocalFile(Globals.evaluateViewModel.Path);
                                }
                            }
                            else if (messageBoxResult == MessageBoxResult.Cancel)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }
                        break;
                }
            }
            else
            {
                // && short-circuits, so with a nonzero ExitCode the question is never shown and
                // the close goes ahead.
                if (ExitCode == 0 && MessageBox.Show("请确定是否退出？", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    e.Cancel = true; 
                } 
            }
           
        }
    }

    /// <summary>
    /// Wraps the Win32 calls that hand a string to a window in another process through WM_COPYDATA.
    /// </summary>
    public class MessageHelper
    {
        public const int WM_COPYDATA = 0x4A;

        [DllImport("User32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref CopyDataStruct lParam);

        [DllImport("User32.dll")]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        /// <summary>
        /// Field order matches the Win32 COPYDATASTRUCT; lpData is marshalled as a null-terminated
        /// ANSI string.
        /// </summary>
        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        /// <summary>
        /// Finds the target window by title alone; a null message or no matching window sends
        /// nothing.
        /// </summary>
        public static void SendMessage(string windowName, string strMsg)
        {
            if (strMsg == null)
            {
              return;
            }

            IntPtr RecvHandle = FindWindow(null, windowName);

            if (RecvHandle != IntPtr.Zero)
            {
                CopyDataStruct cds;
                cds.dwData = IntPtr.Zero;
                cds.lpData = strMsg;
                // The byte count uses the system default code page plus one for the terminating
                // null that LPStr marshalling adds. Example: "abc" gives 3 + 1 = 4.
                cds.cbData = System.Text.Encoding.Default.GetBytes(strMsg).Length + 1;
                int intPtrZero = 0;
                // SendMessage blocks until the receiving window has handled the message, so the
                // marshalled string only has to live for this call.
                SendMessage(RecvHandle, WM_COPYDATA, intPtrZero, ref cds);
            } 
        }

        /// <summary>
        ///发送消息
        /// </summary>
        /// <param name="processName">进程名称</param>
        /// <param name="strMsg">消息</param>
        public static void SendMessageByProcess(string processName, string strMsg)
        {
            if (strMsg == null)
            {
                return;
            }

            // Process names are given without the ".exe" extension.
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(processName);
            if(processes==null||processes.Length==0)
            {
                return;
            }

            foreach(System.Diagnostics.Process process in processes)
            {
                IntPtr intPtr = process.MainWindowHandle;
                if (intPtr == IntPtr.Zero)
                {
                    // This return leaves the whole method, so processes later in the array get no
                    // message.
                    return;
                }                

                // The current process is skipped so that an instance does not send the message to
                // itself.
                if (process.Id != System.Diagnostics.Process.GetCurrentProcess().Id)
                {
                    CopyDataStruct cds;
                    cds.dwData = IntPtr.Zero;
                    cds.lpData = strMsg;
                    cds.cbData = System.Text.Encoding.Default.GetBytes(strMsg).Length + 1;
                    int intPtrZero = 0;
                    SendMessage(intPtr, WM_COPYDATA, intPtrZero, ref cds);
                }
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="processId">进程ID</param>
        /// <param name="strMsg">消息</param>
        public static void SendMessageByProcessId(int processId, string strMsg)
        {
            if (strMsg == null)
            {
                return;
            }
            // GetProcessById throws an ArgumentException when no process with that ID is running.
            IntPtr intPtr = System.Diagnostics.Process.GetProcessById(processId).MainWindowHandle;
            if (intPtr == IntPtr.Zero)
            {
                return;
            }

            CopyDataStruct cds;
            cds.dwData = IntPtr.Zero;
            cds.lpData = strMsg;
            cds.cbData = System.Text.Encoding.Default.GetBytes(strMsg).Length + 1;
            int intPtrZero = 0;
            SendMessage(intPtr, WM_COPYDATA, intPtrZero, ref cds);
        }       
    }
}
