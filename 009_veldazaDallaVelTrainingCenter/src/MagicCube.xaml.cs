/*
 * A floating, draggable launcher window with a round menu of six buttons. It parks itself near a
 * bottom corner of the primary screen. The main button toggles the "showDW" and "closeDW"
 * storyboards and tracks the state in isShow. Each menu button collapses the menu and sends its
 * module number through the MVVM Light Messenger under the token "MagicControl". After a drag, the
 * window snaps back to a corner position when it crosses a screen edge.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.Converters;
using NLog;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace veldaza.DallaVel.TrainingCenter
{
    /// <summary>
    /// MagicCube.xaml 的交互逻辑
    /// </summary>
    public partial class MagicCube : Window
    {
        /// <summary>
        /// The window is created lazily under a lock, so concurrent first calls share one instance;
        /// the cached window is kept in localConfigInfo.
        /// </summary>
        public static MagicCube Instance
        {
            get
            {
                lock (locker)
                {
                    if (localConfigInfo == null)
                    {
                        localConfigInfo = new MagicCube();
                    }
                }
                return localConfigInfo;
            }
        }

        /// <summary>
        /// Distance kept from the screen edges when parking, e.g. on a 1920x1080 screen the
        /// right-hand spot is Left 1680, Top 840.
        /// </summary>
        private const double BTNSTART = 240;
        private static readonly object locker = new object();
        private Logger logger = LogManager.GetCurrentClassLogger();
        private static MagicCube localConfigInfo = null;
        /// <summary>
        /// Records which storyboard was started last, so MainButton_Click knows whether to open or
        /// close.
        /// </summary>
        private bool isShow = false;//当前的展示状态

        public MagicCube()
        {
            this.InitializeComponent();
            this.Loaded += this.Window_Loaded;

            this.MouseLeftButtonDown += this.Window_MouseLeftButtonDown;
            this.MainButton.MouseLeftButtonDown += this.Window_MouseLeftButtonDown;
            this.MouseLeftButtonUp += this.MagicCube_MouseLeftButtonUp;//鼠标拖放控件后进行限制
            this.MainButton.MouseLeftButtonUp += this.MagicCube_MouseLeftButtonUp;
            InitButton();
        }

        public void BeginShowDw()
        {
            this.isShow = true;
            Storyboard dw = this.TryFindResource("showDW") as Storyboard;
            dw.Begin();
            // Left*2 <= screenX means the window's left edge is in the left half. It then parks on
            // the left, with Left = 240 - Width, which puts part of it off-screen when Width
            // exceeds 240. Otherwise it parks on the right.
            if (this.Left * 2 <= this.screenX)//这样觉得是为了整体美观，让magiccube进入一个最合适的位置
            {
                this.Left = BTNSTART - this.Width;
                this.Top = this.screenY - BTNSTART;
            }
            else
            {
                this.Left = this.screenX - BTNSTART;
                this.Top = this.screenY - BTNSTART;
            }
        }

        /// <summary>
        /// Both stay zero until Window_Loaded, and all parking and snapping math depends on them.
        /// </summary>
        private double screenX;//屏幕宽度
        private double screenY;//屏幕高度

        /// <summary>
        /// 执行隐藏动画
        /// </summary>
        public void BeginCloseDw()
        {
            this.isShow = false;
            Storyboard dw = this.TryFindResource("closeDW") as Storyboard;
            dw.Begin();
            if (this.Left * 2 <= this.screenX)//这样觉得是为了整体美观，让magiccube进入一个最合适的位置
            {
                this.Left = BTNSTART - this.Width;
                this.Top = this.screenY - BTNSTART;
            }
            else
            {
                this.Left = this.screenX - BTNSTART;
                this.Top = this.screenY - BTNSTART;
            }
        }

        /// <summary>
        /// Starts parked at the bottom right with the menu closed; the background is drawn here
        /// because it needs the grid's measured height.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.screenX = SystemParameters.PrimaryScreenWidth;
            this.screenY = SystemParameters.PrimaryScreenHeight;
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.Left = this.screenX - BTNSTART;
            this.Top = this.screenY - BTNSTART;
            this.BeginCloseDw();
            LoadBackground();
        }

        /// <summary>
        /// 控制主界面的显示和隐藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.isShow)
            {
                this.BeginCloseDw();
            }
            else
            {
                this.BeginShowDw();
            }
        }

        /// <summary>
        /// 拖拽
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is held, which is why it is wired to the
            // down event of both the window and MainButton.
            this.DragMove();
        }

        private void MagicCube_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)//鼠标拖动之后防止超出屏幕右侧
        {
            // A right edge past the screen moves the window to the right-hand parking spot, and a
            // left edge at or before 0 moves it to the left-hand spot.
            if (this.Left + this.Width >= this.screenX)
            {
                this.Left = this.screenX - BTNSTART;
            }
            if (this.Left <= 0)
            {
                this.Left = BTNSTART - this.Width;
            }
            // Leaving the top or bottom edge resets only the vertical position, to screenY - 240.
            if (this.Top + this.Height >= this.screenY || this.Top <= 0)
            {
                this.Top = this.screenY - BTNSTART;
            }
        }

        private void LoadBackground()
        {
            LinearGradientBrush lgb = new LinearGradientBrush();
            lgb.StartPoint = new Point(1, 0);
            lgb.EndPoint = new Point(1, 1);
            lgb.GradientStops =
                new GradientStopCollection{
                    new GradientStop{Color=Color.FromRgb(200,200,200),Offset=0},
                    new GradientStop{Color=Color.FromRgb(220,220,220),Offset=0.8}
                };

            double h = grid.ActualHeight;
            Grid Bgrid = new Grid();
            // The rings have diameters 100, 105, … below the grid's height, e.g. a height of 300
            // gives 40 rings, and none at all if the height is 100 or less.
            for (int i = 100; i < h; i = i + 5)
            {
                Ellipse rb = new Ellipse();
                rb.StrokeThickness = 1;
                rb.Opacity = 0.4;
                rb.Stroke = lgb;
                rb.Width = rb.Height = i;
                rb.VerticalAlignment = VerticalAlignment.Center;
                rb.HorizontalAlignment = HorizontalAlignment.Center;
                rb.Fill = Brushes.Transparent;
                rb.Stroke = lgb;
                Bgrid.Children.Add(rb);
            }
            // Index 0 places the rings behind the grid's existing children.
            this.grid.Children.Insert(0, Bgrid);
        }

        //加载按钮
        private void InitButton()
        {
            TabItemHeaderConverter bc = new TabItemHeaderConverter();
            int size = 50;
            // For a canvas 300 wide, r = 150 - 25 = 125, r2 = 62.5 and deltaX ≈ 108.3. The six
            // buttons then sit at top centre, upper left, lower left, bottom, lower right and
            // upper right.
            double r = MenuCanvas.Width / 2 - size / 2;
            double r2 = r / 2;
            double deltaX = Math.Sqrt(3) * r2;
            // Tag holds the module number as an int, which Button_Click reads back.
            Button btn = new Button { ToolTip = "虚拟教具", Tag = ((int)MModuleKeys.虚拟设备) };//在这里设定按钮的功能。
            btn.Click += Button_Click;
            btn.Height = btn.Width = size;
            btn.SetValue(Canvas.LeftProperty, r);
            btn.SetValue(Canvas.TopProperty, 0.0);
            btn.Style = this.FindResource("MagicButtonStyle") as Style;
            this.MenuCanvas.Children.Add(btn);

            btn = new Button { ToolTip = "实训课程", Tag = ((int)MModuleKeys.实训课程) };
            btn.Click += Button_Click;
            btn.Height = btn.Width = size;
            btn.SetValue(Canvas.LeftProperty, r - deltaX);
            btn.SetValue(Canvas.TopProperty, r - r2);
            btn.Style = this.FindResource("MagicButtonStyle") as Style;
            this.MenuCanvas.Children.Add(btn);

            btn = new Button { ToolTip = "我的课程", Tag = ((int)MModuleKeys.我的课程) };
            btn.Click += Button_Click;
            btn.Height = btn.Width = size;
            btn.SetValue(Canvas.LeftProperty, r - deltaX);
            btn.SetValue(Canvas.BottomProperty, r - r2);
            btn.Style = this.FindResource("MagicButtonStyle") as Style;
            this.MenuCanvas.Children.Add(btn);

            btn = new Button { ToolTip = "登录管理", Tag = ((int)MModuleKeys.登入管理) };
            btn.Click += Button_Click;
            btn.Height = btn.Width = size;
            btn.SetValue(Canvas.RightProperty, r);
            btn.SetValue(Canvas.BottomProperty, 0.0);
            btn.Style = this.FindResource("MagicButtonStyle") as Style;
            this.MenuCanvas.Children.Add(btn);

            btn = new Button { ToolTip = "最小(大)化", Tag = ((int)MModuleKeys.启用最小) };
            btn.Click += Button_Click;
            btn.Height = btn.Width = size;
            btn.SetValue(Canvas.RightProperty, r - deltaX);
            btn.SetValue(Canvas.BottomProperty, r - r2);
            btn.Style = this.FindResource("MagicButtonStyle") as Style;
            this.MenuCanvas.Children.Add(btn);

            btn = new Button { ToolTip = "退出系统", Tag = ((int)MModuleKeys.退出系统) };
            btn.Click += Button_Click;
            btn.Height = btn.Width = size;
            btn.SetValue(Canvas.RightProperty, r - deltaX);
            btn.SetValue(Canvas.TopProperty, r - r2);
            btn.Style = this.FindResource("MagicButtonStyle") as Style;
            this.MenuCanvas.Children.Add(btn);
        }

        //扇形菜单按钮的点击事件
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A Tag that cannot be converted throws, and the failure is only logged, so
                // neither the close nor the message happens.
                int moudle = Convert.ToInt32((sender as Button).Tag);
                this.BeginCloseDw();
                Messenger.Default.Send(moudle, "MagicControl");
            }
            catch (Exception ee)
            {
                logger.Error("辅助按钮失效：" + ee);
            }
        }
    }
}
