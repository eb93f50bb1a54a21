/*
 * Hosts the full-screen main shell: once loaded it sizes itself to the primary screen, selects the
 * training tab, draws the login strip's line background, shows MagicCube and tries an automatic
 * login. Other parts of the program drive it through MvvmLight messages registered in the
 * constructor. The main one is an int code sent on "MagicControl", which switches tabNavi pages,
 * forwards sub-page numbers to the tab controls, toggles masks, minimizes or closes. Two translate
 * transforms slide the top and bottom login borders in or out with DoubleAnimations that are built
 * in the Loaded handler, so the handlers that play them depend on Loaded having run. Closing asks
 * for confirmation, then unregisters the messages and closes MagicCube.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Diagnostics;
using System.ComponentModel;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using veldaza.DallaVel.TrainingCenter.Properties;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.Controls;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using NLog;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 窗口显示时，底部条向上运动的长度
        /// </summary>
        private double bottomHeight = 150;
        /// <summary>
        /// Six animations built in MainWindow_Loaded from bottomHeight and the window's
        /// ActualHeight. The Translate pair brings both borders back to Y = 0, while the Hide and
        /// Login pairs move them from 0 out to their offsets. With an ActualHeight of 1080, the Up
        /// offsets are 150 - 1080 = -930 and the Down offsets are 150.
        /// </summary>
        private DoubleAnimation _borderUpTranslateDoubleAnimation;
        private DoubleAnimation _borderDownTranslateDoubleAnimation;
        private DoubleAnimation _borderUpHideDoubleAnimation;
        private DoubleAnimation _borderDownHideDoubleAnimation;
        private DoubleAnimation _borderUpLoginDoubleAnimation;
        private DoubleAnimation _borderDownLoginDoubleAnimation;

        public MainWindow()
        {
            // Each string is a message token; a sender must use the same token and payload type
            // (int for MagicControl, object for the others) for the handler to run. All five
            // registrations are removed together by Unregister(this) in OnClosing.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "Min", MinForm);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "LoginButton", LoginButton);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<int>(this, "MagicControl", MagicControl);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "ChoiceCourse", ChoiceCourse);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "StuChoiceCourse", StuChoiceCourse);

            InitializeComponent();
            // Loaded does the sizing, the setup and the animation construction; IsEnabledChanged
            // makes the window close itself whenever it becomes disabled.
            Loaded += MainWindow_Loaded;
            IsEnabledChanged += Window_IsEnabledChanged;


        }
        /// <summary>
        /// 开始默认启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Places the window at the top-left corner and sizes it to the primary screen.
            this.Left = 0;//设置窗口位置
            this.Top = 0;
            this.Width = SystemParameters.PrimaryScreenWidth;//设置窗口大小和屏幕一致
            this.Height = SystemParameters.PrimaryScreenHeight;
            //主窗口默认显示实训
            tabNavi.SelectedIndex = 1;
            //为登录框增加灰线背景
            LoadGridBackground();
            // MagicCube.Instance is shown here, disabled and re-enabled by codes 93 and 95 in
            // MagicControl, and closed in OnClosing.
            MagicCube.Instance.Show();
            AutoLogin();

            // From and To are fixed now, using the ActualHeight read at this point. Each animation
            // waits 0.1 s before starting, and HoldEnd keeps the final Y after it ends. For a 1080
            // px height this one runs from -930 to 0 over 0.2 s and the next from 150 to 0; the
            // four after it run from 0 to -930 or from 0 to 150 over 0.1 s.
            _borderUpTranslateDoubleAnimation = new DoubleAnimation { From = bottomHeight - this.ActualHeight, To = 0, Duration = new Duration(TimeSpan.FromSeconds(0.2)), BeginTime = TimeSpan.FromSeconds(0.1), FillBehavior = FillBehavior.HoldEnd };
            _borderDownTranslateDoubleAnimation = new DoubleAnimation { From = bottomHeight, To = 0, Duration = new Duration(TimeSpan.FromSeconds(0.2)), BeginTime = TimeSpan.FromSeconds(0.1), FillBehavior = FillBehavior.HoldEnd };
            _borderUpHideDoubleAnimation = new DoubleAnimation { From = 0, To = bottomHeight - this.ActualHeight, Duration = new Duration(TimeSpan.FromSeconds(0.1)), BeginTime = TimeSpan.FromSeconds(0.1), FillBehavior = FillBehavior.HoldEnd };
            _borderDownHideDoubleAnimation = new DoubleAnimation { From = 0, To = bottomHeight, Duration = new Duration(TimeSpan.FromSeconds(0.1)), BeginTime = TimeSpan.FromSeconds(0.1), FillBehavior = FillBehavior.HoldEnd };
            _borderUpLoginDoubleAnimation = new DoubleAnimation { From = 0, To = bottomHeight - this.ActualHeight, Duration = new Duration(TimeSpan.FromSeconds(0.1)), BeginTime = TimeSpan.FromSeconds(0.1), FillBehavior = FillBehavior.HoldEnd };
            _borderDownLoginDoubleAnimation = new DoubleAnimation { From = 0, To = bottomHeight, Duration = new Duration(TimeSpan.FromSeconds(0.1)), BeginTime = TimeSpan.FromSeconds(0.1), FillBehavior = FillBehavior.HoldEnd }; ;

        }
        /// <summary>
        /// 窗口载入完成后下一步
        /// </summary>
        /// <param name="e"></param>
        protected override void OnContentRendered(EventArgs e)
        {
            // Does nothing unless a splash window was stored in App.Dic under "SplashWindow".
            // Close is run through the splash window's own Dispatcher, so it executes on the
            // thread that owns that window.
            if (App.Dic.ContainsKey("SplashWindow"))
            {
                SplashView sw = (SplashView)App.Dic["SplashWindow"];
                sw.Dispatcher.Invoke(() => { sw.Close(); });
                App.t.Abort();
            }

            base.OnContentRendered(e);
        }

        /// <summary>
        /// Logs in with the "name,password" of the command line, if any.
        /// </summary>
        private void AutoLogin()
        {
            if (string.IsNullOrEmpty(Globals.AutoUserName))
                return;
            // Requires DataContext to already be a MainViewModel, or the cast throws. The password
            // is copied as it is, even when empty, and LoginCommand runs with a null parameter.
            MainViewModel vm = (MainViewModel)DataContext;
            vm.UserName = Globals.AutoUserName;
            vm.UserPasswd = Globals.AutoPassWord;
            vm.LoginCommand.Execute(null);
        }

        /// <summary>
        /// 窗口关闭时引导
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                // Confirmation comes first: declining sets Cancel and returns, so none of the
                // teardown below runs.
                bool flag = JMessageBox.ShowDialog(true, "确认", "您确认要退出实训中心吗？", "系统提示");
                if (!flag)
                {
                    e.Cancel = true;
                    // Re-enables the element named window after the close is cancelled.
                    window.IsEnabled = true;
                    return;
                }
                // Detaches the disable-to-close handler and every message registration before the
                // base close, so no further message or IsEnabled change reaches this window while
                // it shuts down.
                this.IsEnabledChanged -= Window_IsEnabledChanged;
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
                MagicCube.Instance.Close();
                base.OnClosing(e);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// 登录按钮点击
        /// </summary>
        /// <param name="obj"></param>
        private void LoginButton(object obj)
        {
            // A non-empty Globals.LoginUser.Name counts as logged in; the user must then confirm
            // switching, or the method returns with nothing changed.
            if (Globals.LoginUser != null && !string.IsNullOrEmpty(Globals.LoginUser.Name))
            {
                if (!JMessageBox.ShowDialog(true, "确认", $"{Globals.LoginUser.Name}, 已登录。\n是否切换登录？", "系统提示"))
                {
                    return;
                }
            }
            // Hides both message panels and makes sure both shadow borders are visible before they
            // slide in.
            loginMessage.Visibility = Visibility.Hidden;
            otherMessage.Visibility = Visibility.Hidden;
            if (shadowUp.Visibility != Visibility.Visible)
                shadowUp.Visibility = Visibility.Visible;
            if (shadowDown.Visibility != Visibility.Visible)
                shadowDown.Visibility = Visibility.Visible;

            // These local Y values are the base values that remain once an animation is removed.
            // What shows first is each animation's From (bottomHeight - ActualHeight and
            // bottomHeight), from which both borders slide to 0.
            this.DisplayBorderUpTranslateTransform.Y = 100 - this.ActualHeight;
            this.DisplayBorderDownTranslateTransform.Y = 100;
            this.DisplayBorderUpTranslateTransform.BeginAnimation(TranslateTransform.YProperty, _borderUpTranslateDoubleAnimation);
            this.DisplayBorderDownTranslateTransform.BeginAnimation(TranslateTransform.YProperty, _borderDownTranslateDoubleAnimation);
        }

        /// <summary>
        /// 确认显示下条把登录者放出来
        /// </summary>
        private void Logined()
        {
            // The opposite of LoginButton: from 0 the top border moves up by ActualHeight -
            // bottomHeight and the bottom border moves down by bottomHeight, then the message
            // panels are shown.
            this.DisplayBorderUpTranslateTransform.Y = 0;
            this.DisplayBorderDownTranslateTransform.Y = 0;
            this.DisplayBorderUpTranslateTransform.BeginAnimation(TranslateTransform.YProperty, _borderUpLoginDoubleAnimation);
            this.DisplayBorderDownTranslateTransform.BeginAnimation(TranslateTransform.YProperty, _borderDownLoginDoubleAnimation);
            loginMessage.Visibility = Visibility.Visible;
            otherMessage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 大的界面切换
        /// </summary>
        /// <param name="index">TabNavi中项的序号</param>
        private void MagicControl(int index)
        {
            try
            {
                // Codes group by tens: 1x selects tab 1 or 2, 2x tab 3, 3x tab 0, 6x handles
                // login, and 9x handles masks and window state. For a page with sub-pages the code
                // selects the tab and then sends the sub-page number on that page's token; for
                // example, 13 selects tab 2 and sends 3 on "TabStudyControl". Codes not listed do
                // nothing.
                switch (index)
                {
                    case 11://实训
                        tabNavi.SelectedIndex = 1;
                        break;
                    case 12://实训-视频
                        tabNavi.SelectedIndex = 2;
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(2, "TabStudyControl");
                        break;
                    case 13://实训-音频
                        tabNavi.SelectedIndex = 2;
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(3, "TabStudyControl");
                        break;
                    case 14://实训-图片
                        tabNavi.SelectedIndex = 2;
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(4, "TabStudyControl");
                        break;
                    case 15://实训课程
                        tabNavi.SelectedIndex = 2;
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(1, "TabStudyControl");
                        break;
                    case 21://回馈
                        tabNavi.SelectedIndex = 3;
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(1, "TabCollectionControl");
                        break;
                    case 22://回馈-辅导答疑
                        tabNavi.SelectedIndex = 3;
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(2, "TabCollectionControl");
                        break;
                    case 31://帮助
                        // Help codes 31 to 34 share tab 0 and each shows exactly one of
                        // shoppingView, downloadVew and helperView; only the helperView cases also
                        // send a sub-page number on "TabHelperControl".
                        tabNavi.SelectedIndex = 0;
                        shoppingView.Visibility = Visibility.Visible;
                        downloadVew.Visibility = Visibility.Hidden;
                        helperView.Visibility = Visibility.Hidden;
                        break;
                    case 32://帮助-下载
                        tabNavi.SelectedIndex = 0;
                        shoppingView.Visibility = Visibility.Hidden;
                        downloadVew.Visibility = Visibility.Visible;
                        helperView.Visibility = Visibility.Hidden;
                        break;
                    case 33://帮助-新在线帮助
                        tabNavi.SelectedIndex = 0;
                        shoppingView.Visibility = Visibility.Hidden;
                        downloadVew.Visibility = Visibility.Hidden;
                        helperView.Visibility = Visibility.Visible;
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(1, "TabHelperControl");
                        break;
                    case 34://帮助-关于帮助
                        tabNavi.SelectedIndex = 0;
                        shoppingView.Visibility = Visibility.Hidden;
                        downloadVew.Visibility = Visibility.Hidden;
                        helperView.Visibility = Visibility.Visible;
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(2, "TabHelperControl");
                        break;
                    case 61://登录完成
                        // Plays the login animations and then returns to tab 1.
                        Logined(); tabNavi.SelectedIndex = 1;
                        break;
                    case 62://登录管理
                        LoginButton(null);
                        break;
                    case 91:
                        // 91 and 92 show or collapse borderMask. 93 to 95 step unityMask through a
                        // sequence: show it with "启动中" and disable MagicCube, relabel it "运行中",
                        // then collapse it and re-enable MagicCube.
                        borderMask.Visibility = Visibility.Visible;
                        break;
                    case 92:
                        borderMask.Visibility = Visibility.Collapsed;
                        break;
                    case 93:
                        unityMask.Visibility = Visibility.Visible;
                        unityMaskName.DisplayName = "启动中";
                        MagicCube.Instance.IsEnabled = false;
                        break;
                    case 94:
                        unityMaskName.DisplayName = "运行中";
                        break;
                    case 95:
                        unityMask.Visibility = Visibility.Collapsed;
                        MagicCube.Instance.IsEnabled = true;
                        break;
                    case 98://最小化
                        // Acts as a toggle: a minimized window becomes maximized, and any other
                        // state becomes minimized.
                        WindowState = WindowState == System.Windows.WindowState.Minimized ? WindowState.Maximized : WindowState.Minimized;
                        break;
                    case 99://退出
                        Close();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the code and the message and are not rethrown; the
                // code is joined directly to the message text.
                LogManager.GetCurrentClassLogger().Error("切换错误：" + index + ex.Message);
            }
        }

        /// <summary>
        /// Each request creates a new dialog that blocks in ShowDialog until it closes; the field
        /// keeps the latest instance.
        /// </summary>
        private CoursesChoiceView ccv;
        private StuCoursesChoiceView sccv;
        private void ChoiceCourse(object obj)
        {
            ccv = new CoursesChoiceView();
            ccv.ShowDialog();
        }

        private void StuChoiceCourse(object obj)
        {
            sccv = new StuCoursesChoiceView();
            sccv.ShowDialog();
        }

        /// <summary>
        /// 最小化
        /// </summary>
        /// <param name="obj"></param>
        private void MinForm(object obj)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// IsEnabledChanged 是禁用状态 这里是关闭引用
        /// 引用解除销毁 让主窗口关闭  被关闭的窗口关联的窗口级联关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any change to disabled closes the window, which then passes through OnClosing's
            // confirmation; a change back to enabled is ignored.
            if (!(bool)e.NewValue)
            {
                this.Close();
            }
        }
        /// <summary>
        /// 重新定义一个按钮告诉下级去选择主头菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Selects the item as soon as the mouse is pressed, before the ComboBox does its own
            // handling; leaving Handled false lets the press keep routing.
            ComboBoxItem cbi = sender as ComboBoxItem;
            cbi.IsSelected = true;
            e.Handled = false;
        }
        /// <summary>
        /// 监听个人信息下拉框你选择的科目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bd_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Border bl = sender as Border;
            if (bl == null)
                return;

            // Only elements whose DataContext is a CodeNamePair act. Code is converted to int and
            // sent on "MagicControl", so it reaches MagicControl above and has an effect only when
            // it matches one of its codes.
            CodeNamePair cn = bl.DataContext as CodeNamePair;
            if (cn != null)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(Convert.ToInt32(cn.Code), "MagicControl");
            }
        }
        /// <summary>
        /// 客服链接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Starts a process using the clicked Hyperlink's absolute NavigateUri.
            Process.Start(new ProcessStartInfo((sender as Hyperlink).NavigateUri.AbsoluteUri));
        }
        /// <summary>
        /// 首页登录框隐藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnHide_Click(object sender, RoutedEventArgs e)
        {
            // Same motion as Logined: from 0 the top border slides up by ActualHeight -
            // bottomHeight and the bottom border slides down by bottomHeight, and both message
            // panels are shown again.
            this.DisplayBorderUpTranslateTransform.Y = 0;
            this.DisplayBorderDownTranslateTransform.Y = 0;
            this.DisplayBorderUpTranslateTransform.BeginAnimation(TranslateTransform.YProperty, _borderUpHideDoubleAnimation);
            this.DisplayBorderDownTranslateTransform.BeginAnimation(TranslateTransform.YProperty, _borderDownHideDoubleAnimation);
            loginMessage.Visibility = Visibility.Visible;
            otherMessage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 为登录框添加背景线
        /// </summary>
        private void LoadGridBackground()
        {
            // The Uid "gb" marks the inserted line grid, so a repeat call adds nothing; reading
            // Children[0] assumes LoginGrid already has at least one child.
            if (this.LoginGrid.Children[0].Uid == "gb")
                return;

            // A vertical gradient across each line's own bounds, from white at the top to RGB 225
            // grey at the bottom, used on 2 px strokes at 0.2 opacity.
            LinearGradientBrush greyBrush = new LinearGradientBrush();
            greyBrush.StartPoint = new Point(1, 0);
            greyBrush.EndPoint = new Point(1, 1);
            greyBrush.GradientStops = new GradientStopCollection
        {
            new GradientStop{Color =System.Windows.Media.Color.FromRgb(255,255,255),Offset=0},
            new GradientStop{Color =System.Windows.Media.Color.FromRgb(225,225,225),Offset=1}
        };



            double actualWidth = this.ActualWidth;
            Grid gridForegroung = new Grid();
            gridForegroung.Uid = "gb";
            // Adds one full-width horizontal line every 8 px while i < bottomHeight; with 150 that
            // gives y = 0, 8, …, 144, which is 19 lines.
            for (int i = 0; i < bottomHeight; i += 8)
            {
                Line lineV = new Line();
                lineV.StrokeEndLineCap = PenLineCap.Round;
                lineV.StrokeThickness = 2;
                lineV.Opacity = 0.2;
                lineV.Stroke = greyBrush;
                lineV.X1 = 0;
                lineV.X2 = actualWidth;
                lineV.Y1 = lineV.Y2 = i;
                gridForegroung.Children.Add(lineV);
            }

            // Inserted at index 0 so it is the first child and draws beneath the later children in
            // the same cell.
            this.LoginGrid.Children.Insert(0, gridForegroung);


        }

    }
}
