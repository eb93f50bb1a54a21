/*
 * Hosts a Flash movie inside WPF through a Windows Forms host and lets the user control it from a
 * right-click menu. The constructor checks for an installed Flash player first. Without one, it
 * hides the host and shows the fallback panel. With one, it builds the menu and places the ActiveX
 * control in the host, so members that touch the control must allow for it being absent. Menu
 * choices are dispatched by their text to stopping, stepping through the shared resource list in
 * Globals.Initdata, or leaving full screen. Stopping replaces this control's content with a new
 * ControlPlayer.
 */
using veldaza.ResPlayer.Control;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows;
using System;
using System.Windows.Forms;
using veldaza.ResPlayer.Model;
using veldaza.ResLibrary.Environment;
using System.Runtime.InteropServices;
using System.Drawing;

namespace veldaza.ResPlayer.Player
{
    /// <summary>
    /// ControlFlash.xaml 的交互逻辑
    /// </summary>
    public partial class ControlFlash : System.Windows.Controls.UserControl,IPlayer
    {
        /// <summary>
        /// Windows virtual-key code of the Esc key.
        /// </summary>
        const int VK_ESCAPE = 0x1B;
        [DllImport("user32.dll")]
        public extern static int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        public extern static IntPtr FindWindow(string lpClassName,string lpWindowName);
        [DllImport("user32")]
        public static extern int SetActiveWindow(IntPtr hWnd);
        /// <summary>
        /// Static, so its subscribers are shared by every ControlFlash instance.
        /// </summary>
        public static event EndSource endSourceHander;

        /// <summary>
        /// Stays null when no Flash player is installed; the Movie property and the path
        /// constructor check for that.
        /// </summary>
        MyShockwaveFlash axflash = null;
        /// <summary>
        /// Passed by reference to ControlVideo.SetFullScreen when leaving full screen, so that call
        /// may read or change the bounds kept here.
        /// </summary>
        Rectangle rect = new System.Drawing.Rectangle();
        public ControlFlash()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ControlFlash_Loaded);
            //判断当前flash是否安装
            bool isSuccess = InitFlash.SetupCheck();
            // The host and the fallback panel overlap, and this choice decides which one is
            // visible; only the installed case creates the Flash control.
            if (!isSuccess)
            {
                //flash未安装
                this.windowsFormsHost.Visibility = Visibility.Hidden;
                this.stackPanel.Visibility = Visibility.Visible;
            }
            else
            {
                axflash = new MyShockwaveFlash();
                //flash播放菜单
                ContextMenuStrip commMenu = new ContextMenuStrip();
                commMenu.Items.Add("关闭");
                commMenu.Items.Add("上一资源");
                commMenu.Items.Add("下一资源");
                // The exit-full-screen entry is added only if the main window is maximized when
                // this control is built, which makes it the fourth item; FullScreen later removes
                // it by that index.
                if (Globals.MainWindow.WindowState==WindowState.Maximized)
                {
                    commMenu.Items.Add("退出全屏");
                }
                commMenu.ItemClicked += Menu_ItemClicked;
                axflash.ContextMenuStrip = commMenu;
                // Location and hosting are set between BeginInit and EndInit, the
                // ISupportInitialize pair the ActiveX wrapper exposes.
                axflash.BeginInit();
                axflash.Location = new System.Drawing.Point(0, 0);
                windowsFormsHost.Child = axflash;
                axflash.EndInit();
            }
        }
        /// <summary>
        /// 菜单点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // ToolStripItem.ToString returns the item's text, so each case must match a string
            // added in the constructor exactly.
            string text = e.ClickedItem.ToString();
            switch (text)
            {
                case "关闭":
                    Stop();
                    break;
                case "上一资源":
                    Previous();
                    break;
                case "下一资源":
                    Next();
                    break;
                case "退出全屏":
                    FullScreen();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 退出全屏播放
        /// </summary>
        private void FullScreen()
        {
            // Undoes full screen and restores the normal window: state Normal, a 45-pixel header
            // row, and the maximize button shown instead of restore.
            ControlVideo.SetFullScreen(false,ref rect);
            Globals.MainWindow.WindowState = WindowState.Normal;
            Globals.MainWindow.rw_head.Height = new GridLength(45);
            Globals.MainWindow.RestoreButton.Visibility = Visibility.Collapsed;
            Globals.MainWindow.MaximizeButton.Visibility = Visibility.Visible;
            // Index 3 is the exit-full-screen entry, present only when it was added at
            // construction; removing it keeps the menu in step with the window no longer being
            // maximized.
            axflash.ContextMenuStrip.Items.RemoveAt(3);
        }

        /// <summary>
        /// 停止flash
        /// </summary>
        public void Stop()
        {
            // Gets the player back from the host, then clears its movie and stops it before this
            // view is swapped for the source list.
            AxShockwaveFlashObjects.AxShockwaveFlash axFlashTemp = this.windowsFormsHost.Child as AxShockwaveFlashObjects.AxShockwaveFlash;
            axFlashTemp.Movie = null;
            axFlashTemp.Stop();
            //返回到播放源界面
            Content = new ControlPlayer();
        }
        #region 上一个、下一个
        /// <summary>
        /// 上一个
        /// </summary>
        private void Previous()
        {
            // Finds the first entry flagged Action_Res, clears the flag and plays the entry before
            // it, wrapping around: with 3 entries and index 0 flagged, index 2 is played. If no
            // entry is flagged, nothing happens.
            for (int i = 0; i < Globals.Initdata.listFileModel.Count; i++)
            {
                if (Globals.Initdata.listFileModel[i].Action_Res)
                {
                    Globals.Initdata.listFileModel[i].Action_Res = false;
                    if (i == 0)
                    {
                        Globals.ControlPlayer.Play(Globals.Initdata.listFileModel[Globals.Initdata.listFileModel.Count - 1].filePath);
                    }
                    else
                    {
                        Globals.ControlPlayer.Play(Globals.Initdata.listFileModel[i - 1].filePath);
                    }
                    return;
                }
            }
        }

        private void Next()
        {
            // Same search as Previous but stepping forward with wrap-around: with 3 entries and
            // index 2 flagged, index 0 is played.
            for (int i = 0; i < Globals.Initdata.listFileModel.Count; i++)
            {
                if (Globals.Initdata.listFileModel[i].Action_Res)
                {
                    Globals.Initdata.listFileModel[i].Action_Res = false;
                    if (i == Globals.Initdata.listFileModel.Count - 1)
                    {
                        Globals.ControlPlayer.Play(Globals.Initdata.listFileModel[0].filePath);
                    }
                    else
                    {
                        Globals.ControlPlayer.Play(Globals.Initdata.listFileModel[i + 1].filePath);
                    }
                    return;
                }
            }
        }
        #endregion
        /// <summary>
        /// 控件加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ControlFlash_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Runs the parameterless constructor first, so axflash is already created, or left null by
        /// the Flash check, before the movie path is applied.
        /// </summary>
        public ControlFlash (string path):this()
        {
            this.Movie = path;
            if (axflash!=null)
            {
                axflash.Disposed += axflash_Disposed;
            }
        }

        private void axflash_Disposed(object sender, EventArgs e)
        {
            if (endSourceHander!=null)
            {
            }
        }
        /// <summary>
        /// 打开路径
        /// </summary>
        public string Movie 
        {
            // Reports an empty string and ignores assignments when no Flash player is installed.
            get { if (axflash != null)return axflash.Movie;else return ""; }
            set { if (axflash != null)axflash.Movie = value; }
        }
        public void playerEncrypt(CurrentSource model)
        {
        }
        public void Disposed()
        {
        }
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Opens the link's absolute URI with the system's default handler and marks the
            // navigation handled so the WPF host does not navigate as well.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
