/*
 * Runs a maximized, topmost overlay window whose InkCanvas lets the user draw, highlight, erase,
 * select and paste ink over whatever lies beneath it, driven by a floating toolbar that can be
 * dragged, widened and narrowed. Routed commands switch the canvas's editing mode, default
 * DrawingAttributes and background. Events from the myPen and myColor controls push colour,
 * thickness and tip changes either onto the selected strokes or onto the stored pen and
 * highlighter attributes. Stroke additions and removals, and selection moves and resizes, are each
 * wrapped in a command item and queued on one shared CommandStack, tagged with a counter that
 * mouse-ups on the canvas advance, so undo and redo can act on them. A two-second timer and the
 * window's deactivation and move events keep reasserting topmost placement; a tray icon restores
 * or exits the app, and files dropped on the toolbar grid become launcher entries saved through
 * AppItemClass.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace veldaza.DallaVel.Use
{
    using InkCanvasControls;
    // The library's namespace, not its InkCanvasControls class, for InkCanvasControls.MyBehavior and .RECT.
    using InkCanvasControls = global::InkCanvasControls;
    using System.Runtime.CompilerServices;

    using System;
    using System.Diagnostics;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        //是否展开
        public static bool isSpread = true;
        public static Visibility isSpreadVis = Visibility.Collapsed;
        #region field
        //使此应用程序的工具间相互关联的命令。
        public static readonly RoutedUICommand PenCommand = new RoutedUICommand();
        /// <summary>
        /// Each command is a bare RoutedUICommand with no text or input gestures; buttons and menu
        /// items refer to these static instances, and handlers such as PenCommandExecuted below
        /// give them behaviour once bound to them.
        /// </summary>
        public static readonly RoutedUICommand EraserCommand = new RoutedUICommand();
        public static readonly RoutedUICommand StrokeEraserCommand = new RoutedUICommand();
        public static readonly RoutedUICommand PointEraserCommand = new RoutedUICommand();
        public static readonly RoutedUICommand HighlighterCommand = new RoutedUICommand();
        public static readonly RoutedUICommand LassoCommand = new RoutedUICommand();
        public static readonly RoutedUICommand ClearCommand = new RoutedUICommand();
        public static readonly RoutedUICommand CutCommand = new RoutedUICommand();
        public static readonly RoutedUICommand CopyCommand = new RoutedUICommand();
        public static readonly RoutedUICommand PasteCommand = new RoutedUICommand();
        public static readonly RoutedUICommand UndoCommand = new RoutedUICommand();
        public static readonly RoutedUICommand RedoCommand = new RoutedUICommand();
        /// <summary>
        /// MouseCommandExecuted clears every stroke and switches to a fully transparent background,
        /// leaving the editing mode unchanged.
        /// </summary>
        public static readonly RoutedUICommand MouseCommand = new RoutedUICommand();     //鼠标
        public static readonly RoutedUICommand ColorCommand = new RoutedUICommand();

        /// <summary>
        /// Backs the UndoRedoSupport wrapper further down; the registered name must match the
        /// wrapper's name for bindings to find it, and the value starts as false.
        /// </summary>
        public static readonly DependencyProperty UndoRedoProperty =
                    DependencyProperty.Register(
                    "UndoRedoSupport",
                    typeof(bool),
                    typeof(MainWindow),
                    new PropertyMetadata(false)); //default, false

        //计时器
        private System.Windows.Forms.Timer timer;
        //鼠标按下是位置
        private System.Windows.Point mouseDownPoint;
        //判断是否移动了
        private bool isMoved;
        //鼠标按下
        private bool isDown;
        
        /// <summary>
        /// Filled in Window_Loaded as grid's laid-out width minus 92.5; a double-click on the label
        /// shrinks or grows mainGrid by exactly this amount.
        /// </summary>
        private double gridWidth;

        /// <summary>
        /// Win32 handle of this window, IntPtr.Zero until Window_Loaded reads it; TopMost passes it
        /// to SetWindowPos.
        /// </summary>
        private IntPtr handle;

        //渲染模式
        private PenStyles _styles;

        //书写模式属性
        private DrawingAttributes _hiliteAttributes;
        /// <summary>
        /// PenCommandExecuted hands this very instance to the canvas as its defaults, so while the
        /// pen is the current tool, any change made to _penAttributes shows at once in new strokes.
        /// </summary>
        private DrawingAttributes _penAttributes;

        //撤销重做
        private InkCanvasEditingModes.CommandStack _cmdStack;
        /// <summary>
        /// Advanced on each mouse-up over the canvas and stamped on every command item created
        /// afterwards, so items recorded between two mouse-ups carry the same number.
        /// </summary>
        private int _editingOperationCount;
        #endregion
        /// <summary>
        /// Window_Closing cancels every close while this is false; MenuItem_Click sets it to true
        /// just before calling Close, which is the path that lets the window close.
        /// </summary>
        bool IsTrue = false;

        //托盘图标
        public System.Windows.Forms.NotifyIcon notifyIcon;
        #region DllImport
        /// <summary>
        /// Win32 message and system-command values for PostMessage; WM_SYSCOMMAND with SC_MINIMIZE
        /// asks the target window to minimize as if its minimize button had been pressed.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;  
        public const int SC_MINIMIZE = 0xF020;  
        public const int SC_MAXIMIZE = 0xF030;  
        /// <summary>
        /// hWndInsertAfter is declared as int so the special values -1 and -2 can be passed
        /// directly; the callers here pass the no-move and no-size flag bits, which is why X, Y, cx
        /// and cy are ignored.
        /// </summary>
        [DllImport("user32.dll ", EntryPoint = "SetWindowPos")]
        public static extern bool SetWindowPos(
            IntPtr hWnd,				// 窗口句柄
            int hWndInsertAfter,
            int X,							// 此参数已被忽略
            // new position of left side of window
            int Y,							// 此参数已被忽略
            // new position of top of window
            int cx,							// 此参数已被忽略
            // new width of window
            int cy,							// 此参数已被忽略
            // new height of window
            int uFlags						// flags
        );
        [DllImport("user32.dll")]
        public static extern int SetParent(int hWndChild, int hWndNewParent);
        /// <summary>
        /// PostMessage queues the message and returns without waiting for the target window to
        /// process it, so a window that is not responding cannot block this UI thread.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// With lpClassName null the lookup matches on window title only and returns the first
        /// top-level window with exactly that title.
        /// </summary>
        [DllImport("User32.dll ", EntryPoint = "FindWindow")]
        extern static IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", EntryPoint = "SendMessage", SetLastError = true)]
        static extern int SendMessage(IntPtr HWnd, uint Msg, int WParam, int LParam);

        [DllImport("user32")]
        private static extern int SetForegroundWindow(IntPtr hwnd);
        #endregion
        //动画
         DoubleAnimation myDoubleAnimation = new DoubleAnimation();

        #region 
        //申明私有成员变量; 
        private System.Windows.Point _canvasLastClickPoint = new System.Windows.Point(0, 0); 
        #endregion

        /// <summary>
        /// Event wiring depends on InitializeComponent having created myInkCanvas, myPen and the
        /// other named elements; the canvas handlers and the undo stack all need the canvas object
        /// to exist.
        /// </summary>
        public MainWindow()
        {   
            InitializeComponent();
            // _styles is still null during construction, so the AttributesToStylesPallet call at
            // the end of each initializer does nothing yet; the palette first receives values when
            // canvas_Loaded calls ShowStyles.
            InitialisePenAttributes();
            InitialiseHiliteAttributes();
            //计时器
            timer = new System.Windows.Forms.Timer();
            // A Windows Forms timer raises Tick on the thread that created it, so Timer_Tick may
            // touch the window directly; the timer stays disabled until Window_Loaded has a real
            // window handle.
            timer.Interval = 2000; //2秒间隔  
            timer.Tick += new System.EventHandler(this.Timer_Tick);  
            //命令
            Globals.items = AppItemClass.GetAppItems();
            //悬浮窗数据源
            this.DataContext = this;
            
            //渲染模式
            myInkCanvas.Loaded += new RoutedEventHandler(canvas_Loaded);
            //撤销重做
            myInkCanvas.PreviewMouseDown += new MouseButtonEventHandler(canvas_PreviewMouseDown);
            // The stack is built around the StrokeCollection the canvas holds right now, and the
            // StrokesChanged subscription two lines down listens to that same collection object.
            _cmdStack = new InkCanvasEditingModes.CommandStack(myInkCanvas.Strokes);
            // Each mouse-up over the canvas bumps _editingOperationCount, separating the command
            // items recorded before it from those recorded after it.
            myInkCanvas.MouseUp +=new MouseButtonEventHandler(canvas_MouseUp);
            // Every add or remove on the collection is recorded, including the bulk removals done
            // by ClearCommand_Executed, MouseCommandExecuted and cutting.
            myInkCanvas.Strokes.StrokesChanged += new StrokeCollectionChangedEventHandler(Strokes_StrokesChanged);

            // Moving and resizing share one handler, which clamps the selection to non-negative
            // coordinates and queues a command item for the change.
            myInkCanvas.SelectionMoving += new InkCanvasSelectionEditingEventHandler(canvas_SelectionMovingOrResizing);
            myInkCanvas.SelectionResizing += new InkCanvasSelectionEditingEventHandler(canvas_SelectionMovingOrResizing);

            myInkCanvas.EraserShape = new EllipseStylusShape(50, 50);//滑动擦除功能橡皮圆圈大小

            // Creates the tray icon; IconShow swallows any exception, so a failure there leaves
            // the app running without a tray icon.
            IconShow();
        }
        #region Timer      重置窗体焦点
        /// <summary>
        /// Reasserts topmost placement every two seconds, putting the overlay back on top of
        /// windows that have since raised themselves into the topmost band.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            TopMost();
        } 
        #endregion


        #region Other     工具栏
        /// <summary>
        /// Positions come from MainCanvas, minus the grab offset taken inside gridTool, so the
        /// toolbar keeps its distance from the pointer: grabbing at 20,15 and moving to 300,200
        /// puts it at Left 280, Top 185. Any movement while pressed sets isMoved, which tells the
        /// button-up handler this was a drag rather than a click.
        /// </summary>
        private void Label_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDown && (e.LeftButton == MouseButtonState.Pressed))
            {
                Point pnt = e.GetPosition(MainCanvas);
                var top = pnt.Y - mouseDownPoint.Y;
                double _left = pnt.X - mouseDownPoint.X;
                gridTool.SetValue(Canvas.TopProperty, top);
                gridTool.SetValue(Canvas.LeftProperty, _left);
                isMoved = true;
            }
        }
        /// <summary>
        /// Width returns the animated value because the HoldEnd animation keeps holding its end
        /// value, so after an expand it reads 470 and the next click collapses; any width other
        /// than exactly 93 is treated as expanded.
        /// </summary>
        private void Label_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTool.ReleaseMouseCapture();
            // Only a press that began on labelLogo and saw no movement counts as a click that
            // toggles the toolbar width.
            if (isDown && !isMoved)
            {
                double from = 0;
                double to = 0;
                if (gridTool.Width == 93)
                {
                    from = 93;
                    to = 470;
                    gridBottom.Visibility = Visibility.Visible;
                }
               else
                {
                    from = 470;
                    to = 93;
                    gridBottom.Visibility = Visibility.Collapsed;
                }
                DoubleAnimation DoubleAni = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(150)), FillBehavior.HoldEnd);//播放时间              
                // Acceleration and deceleration ratios of 0.3 each ease the first and last 45 ms
                // of the 150 ms run, leaving 60 ms at constant speed.
                DoubleAni.AccelerationRatio = 0.3;
                DoubleAni.DecelerationRatio = 0.3;
                gridTool.BeginAnimation(Grid.WidthProperty, DoubleAni);//对Grid的宽度进行数值动画                  
            }
            // Both flags reset on every button-up, whether or not the press started on the logo.
            isMoved = false;
            isDown = false;
        }
        /// <summary>
        /// Only a press whose source is labelLogo starts a drag. mouseDownPoint is the grab offset
        /// inside gridTool, and capturing the mouse on gridTool keeps mouse events coming to it
        /// even when the pointer leaves the toolbar.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Label lab = e.Source as Label;
            if (lab != null && labelLogo == lab)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    mouseDownPoint = e.GetPosition(gridTool);
                    gridTool.CaptureMouse();
                    isMoved = false;
                    isDown = true;
                }
            }
        }
        #endregion


        #region RadioButton       下拉单选框
        /// <summary>
        /// Toggles the toolbar just as a logo click does, but expands it to 420 instead of 470; any
        /// current width other than exactly 93 is taken as expanded and collapsed back to 93.
        /// </summary>
        private void RadioButton_Click_1(object sender, RoutedEventArgs e)
        {
            //创建一个组合动画序列
            double from = 0;
            double to = 0;
            if (gridTool.Width == 93)
            {
                from = 93;
                to = 420;
                gridBottom.Visibility = Visibility.Visible;
            }
            else
            {
                from = 420;
                to = 93;
                gridBottom.Visibility = Visibility.Collapsed;
            }
            DoubleAnimation DoubleAni = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(150)), FillBehavior.HoldEnd);//播放时间              
            DoubleAni.AccelerationRatio = 0.3;
            DoubleAni.DecelerationRatio = 0.3;
            gridTool.BeginAnimation(Grid.WidthProperty, DoubleAni);//对Grid的宽度进行数值动画
        }
        #endregion


        #region 下拉缩放窗体
        /// <summary>
        /// Animates mainGrid's width by gridWidth over 200 ms, shrinking it while isSpread is true
        /// and growing it otherwise, then flips isSpread. When the animation ends, the width is
        /// pinned and gridTool is slid back inside MainCanvas along any edge it overshoots, with an
        /// extra margin on the side where the taskbar is docked.
        /// </summary>
        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {            
            DoubleAnimation myDoubleAnimation = new DoubleAnimation();  
            // Uses isSpread before it is flipped below: with ActualWidth 500 and gridWidth 400, a
            // spread window targets 100 and a collapsed one targets 900.
            double tovalue = mainGrid.ActualWidth - (isSpread ? gridWidth : -gridWidth);
            myDoubleAnimation.Completed += (s, a) =>
            {
                // Removing the animation first is needed because a held animation masks the local
                // value; without it the SetValue on the next line would have no visible effect.
                // MainWindow.WidthProperty is the inherited FrameworkElement.WidthProperty, so it
                // applies to mainGrid.
                mainGrid.BeginAnimation(MainWindow.WidthProperty, null);
                mainGrid.SetValue(MainWindow.WidthProperty, tovalue);               
                var height = (double)gridTool.GetValue(ActualHeightProperty);
                var width = (double)gridTool.GetValue(ActualWidthProperty);
                // cWidth and cHeight are the largest Left and Top that keep the whole toolbar
                // inside MainCanvas; a 1920-wide canvas and a 470-wide toolbar give cWidth 1450.
                var cWidth = MainCanvas.ActualWidth - width;
                var cHeight = MainCanvas.ActualHeight - height;
                var top = (double)gridTool.GetValue(Canvas.TopProperty);
                var left = (double)gridTool.GetValue(Canvas.LeftProperty);
                int ABM_GETTASKBARPOS = 0x00000005;
                //获得任务栏的当前状态
                APPBARDATA abd = new APPBARDATA();
                // Only abd.uEdge is read from this call, by the switch below; abd.rc is replaced
                // with rect1 afterwards.
                InkCanvasControls.MyBehavior.SHAppBarMessage(ABM_GETTASKBARPOS, ref abd);

                // Screen size minus working area of the primary screen; with a 1080-pixel-high
                // screen and a 40-pixel taskbar along the bottom, yScreen comes out as 40 and
                // xScreen as 0.
                var xScreen = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;//任务栏占用宽度

                var yScreen = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;//任务栏占用高度

                 // rect1 carries the taskbar thickness only on the side where it is docked and
                 // zero on the others, so only that side gets the extra margin; an unrecognised
                 // edge leaves all four sides at zero.
                 InkCanvasControls.RECT rect1 = new InkCanvasControls.RECT(0, 0, 0, 0);
                switch (abd.uEdge)
                {
                    case (int)InkCanvasControls.MyBehavior.ABEdge.ABE_LEFT:
                        rect1 = new InkCanvasControls.RECT((int)xScreen, 0, 0, 0);    //任务栏左边停靠
                        break;
                    case (int)InkCanvasControls.MyBehavior.ABEdge.ABE_TOP:
                        rect1 = new InkCanvasControls.RECT(0, (int)yScreen, 0, 0);    //任务栏上边停靠
                        break;
                    case (int)InkCanvasControls.MyBehavior.ABEdge.ABE_RIGHT:
                        rect1 = new InkCanvasControls.RECT(0, 0, (int)xScreen, 0);    //任务栏右边停靠
                        break;
                    case (int)InkCanvasControls.MyBehavior.ABEdge.ABE_BOTTOM:
                        rect1 = new InkCanvasControls.RECT(0, 0, 0, (int)yScreen);    //任务栏下边停靠
                        break;
                }
                abd.rc = rect1;

                if (top < 0)
                {
                    // Above the canvas: the target is abd.rc.top + 10 minus the current Top, so
                    // Top -30 with no taskbar at the top gives 10 - (-30) = 40.
                    var from = top;
                    var to = (abd.rc.top + 10) - top;
                    Play(from, to, gridTool, Canvas.TopProperty);
                }
                else if (top > cHeight)
                {
                    // Below the lowest allowed Top: with cHeight 610 and a 40-pixel bottom
                    // taskbar, the toolbar slides to 610 - 50 = 560.
                    var from = top;
                    var to = cHeight - (10 + abd.rc.bottom);
                    Play(from, to, gridTool, Canvas.TopProperty);
                }
                if (left < 0)
                {
                    // Left of the canvas, worked the same way as the top case: Left -20 with no
                    // left taskbar gives 10 - (-20) = 30.
                    var from2 = left;
                    var to2 = (abd.rc.left + 10) - left;
                    Play(from2, to2, gridTool, Canvas.LeftProperty);
                }
                else if (left > cWidth)
                {
                    // Past the right limit: with cWidth 1450 and no right taskbar, the toolbar
                    // slides to 1440.
                    var from2 = left;
                    var to2 = cWidth - (10 + abd.rc.right);
                    Play(from2, to2, gridTool, Canvas.LeftProperty);
                }
            };
            // From is set to the laid-out width so the animation starts from the real width even
            // when mainGrid has no local Width yet.
            myDoubleAnimation.From = mainGrid.ActualWidth;
            myDoubleAnimation.To = tovalue;
            myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.2));
            mainGrid.BeginAnimation(MainWindow.WidthProperty, myDoubleAnimation);
            //改变gridBottom的Visibility属性
            isSpread = !isSpread;
            // gridBottom follows the new state at once rather than after the animation: a shrink
            // hides it and a grow shows it.
            if (isSpread) //若当前为：展开状态
                gridBottom.Visibility = Visibility.Visible;
            else  //收缩状态
                gridBottom.Visibility = Visibility.Collapsed;
        } 
        #endregion


        #region Play       重置窗体至书写模式
        /// <summary>
        /// Animates dp over 200 ms, then removes the animation and stores the target as a local
        /// value, so later SetValue calls on Canvas.Left or Canvas.Top, such as during the next
        /// drag, are not masked by a held animation. The parameter mainGrid hides the field of the
        /// same name; it is gridTool in each call in this class.
        /// </summary>
        private void Play(double from, double to, UIElement mainGrid, DependencyProperty dp)
        {
            DoubleAnimation a = new DoubleAnimation();
            a.Completed += (sender, e) =>
            {
                mainGrid.BeginAnimation(dp, null);
                mainGrid.SetValue(dp, to);
            };
            a.From = from;
            a.To = to;
            a.Duration = new Duration(TimeSpan.FromSeconds(0.2));
            mainGrid.BeginAnimation(dp, a);
        }
        #endregion
        #region 悬浮窗放置固定位置
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after layout, so the ActualWidth and ActualHeight values read here are already
            // set.
            gridWidth = grid.ActualWidth - 92.5;
            myInkCanvas.Width = MainCanvas.ActualWidth;
            myInkCanvas.Height = MainCanvas.ActualHeight;
            // Centres the toolbar horizontally at Top 200: a 1920-wide canvas and a 93-wide
            // toolbar give Left 913.5.
            var width = myInkCanvas.Width / 2d - gridTool.ActualWidth / 2d;
            Canvas.SetLeft(gridTool, width);
            Canvas.SetTop(gridTool, 200);

            // The handle exists by now, so TopMost targets the real window, and the timer is
            // started only after that, so its ticks never run with a zero handle.
            handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            TopMost();
            timer.Enabled = true;
        } 
        #endregion

        #region 书写模式功能方法
        /// <summary>
        /// 初始化笔的属性
        /// </summary>
        private void InitialisePenAttributes()
        {
            // Black 10 × 10 round tip; IgnorePressure keeps the width constant whatever the stylus
            // pressure, and FitToCurve smooths strokes into curves.
            _penAttributes = new DrawingAttributes();
            _penAttributes.Color = Colors.Black;
            _penAttributes.IgnorePressure = true;
            _penAttributes.StylusTip = StylusTip.Ellipse;
            _penAttributes.Height = 10;
            _penAttributes.Width = 10;
            _penAttributes.IsHighlighter = false;
            _penAttributes.FitToCurve = true;
            AttributesToStylesPallet(_penAttributes);
        }

        /// <summary>
        /// 初始化高亮笔属性
        /// </summary>
        private void InitialiseHiliteAttributes()
        {
            // An ellipse 5 wide and 25 high: a horizontal stroke comes out 25 units tall, a
            // vertical one 5 units wide. IsHighlighter makes the palette handlers in this class
            // skip these strokes when they change pen colour, width or tip.
            _hiliteAttributes = new DrawingAttributes();
            _hiliteAttributes.Color = Colors.Yellow;
            _hiliteAttributes.IgnorePressure = true;
            _hiliteAttributes.StylusTip = StylusTip.Ellipse;
            _hiliteAttributes.Height = 25;
            _hiliteAttributes.Width = 5;
            _hiliteAttributes.IsHighlighter = true;
            _hiliteAttributes.FitToCurve = true;
            AttributesToStylesPallet(_hiliteAttributes);
        }

        /// <summary>
        /// Closes the PenStyles palette when the canvas leaves the tree; ShowStyles hooks this up.
        /// </summary>
        private void Canvas_Unloaded(object sender, RoutedEventArgs e)
        {
            CloseStyles();
        }
        #endregion 

        #region 撤销重做

        public bool UndoRedoSupport
        {
            get { return (bool)GetValue(UndoRedoProperty); }
            set
            {
                SetValue(UndoRedoProperty, value);
            }
        }
        /// <summary>
        /// Preview tunnels, so the press position is stored before the InkCanvas handles the press;
        /// PasteCommandExecuted pastes at this point, which puts pasted ink where the context menu
        /// was opened.
        /// </summary>
        private void canvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _canvasLastClickPoint = e.GetPosition(sender as InkCanvas);//获取移动鼠标画图方法：定位点不是左上角
        }
        #endregion

        #region 渲染模式
        /// <summary>
        /// The null check makes the palette and context menu set up only on the first Loaded, even
        /// if Loaded fires again later.
        /// </summary>
        private void canvas_Loaded(object sender, RoutedEventArgs e)  //canvas是InkCanvas
        {
            if (_styles == null)
            {
                ShowStyles(PenStyles.ToolStyle.PEN);
                InitialiseClipboardContextMenu(sender as InkCanvas);
            }
        }

        /// <summary>
        /// 右键菜单功能
        /// </summary>
        /// <param name="canvas"></param>
        private void InitialiseClipboardContextMenu(InkCanvas canvas)
        {
            // Each item is tied to one of the static commands; whether it is enabled comes from
            // the CanExecute handlers bound in InitialiseClipboardCommands.
            ContextMenu menu = new ContextMenu();

            MenuItem paste = new MenuItem();
            paste.Header = "Cut";
            paste.Command = MainWindow.CutCommand;
            menu.Items.Add(paste);

            MenuItem copy = new MenuItem();
            copy.Header = "Copy";
            copy.Command = MainWindow.CopyCommand;
            menu.Items.Add(copy);

            MenuItem cut = new MenuItem();
            cut.Header = "Paste";
            cut.Command = MainWindow.PasteCommand;
            menu.Items.Add(cut);
            canvas.ContextMenu = menu;

            // The bindings live in the menu's own CommandBindings: Cut and Copy are enabled only
            // while SomeStrokesSelected is true, and Paste only while CanPaste reports usable
            // clipboard data.
            InitialiseClipboardCommands(canvas.ContextMenu);
        }

        private void InitialiseClipboardCommands(ContextMenu menu)
        {
            menu.CommandBindings.Add(new CommandBinding(MainWindow.CutCommand, CutCommandExecuted, CutCopyCanExecute));
            menu.CommandBindings.Add(new CommandBinding(MainWindow.CopyCommand, CopyCommandExecuted, CutCopyCanExecute));
            menu.CommandBindings.Add(new CommandBinding(MainWindow.PasteCommand, PasteCommandExecuted, PasteCanExecute));
        }

        /// <summary>
        /// 如果选中有书写
        /// </summary>
        public bool SomeStrokesSelected
        {
            get
            {
                // False when there is no canvas yet or nothing is selected.
                return myInkCanvas != null && myInkCanvas.GetSelectedStrokes().Count > 0;
            }
        }
        #endregion

        #region 一级菜单 清空 工具 

        /// <summary>
        /// 一级菜单中清屏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // With a selection, only the selected strokes go; with none, the whole collection is
            // cleared. Either way Strokes_StrokesChanged records the removal.
            var stro = myInkCanvas.GetSelectedStrokes();
            if (stro.Count == 0)
            {
                myInkCanvas.Strokes.Clear();
            }
            else
            {
                myInkCanvas.Strokes.Remove(stro);
            }
        }
        /// <summary>
        /// 渲染模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)//渲染模式
        {
            // Enables the tool commands whenever the canvas exists; Handled stops the query from
            // routing further up.
            e.CanExecute = myInkCanvas != null;
            e.Handled = true;
        }

        /// <summary>
        /// 一级菜单中启动笔
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PenCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Assigns the shared _penAttributes instance, not a copy, so the palette handlers'
            // later edits to _penAttributes reach new strokes directly.
            myInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            myInkCanvas.DefaultDrawingAttributes = _penAttributes;//下拉菜单的
            // White with alpha 1 of 255: the canvas looks clear but has a painted background,
            // unlike the alpha-0 brush MouseCommandExecuted sets.
            SolidColorBrush SolidColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01FFFFFF"));
            myInkCanvas.Background = SolidColor;            //背景色透明
            e.Handled = true;
        }

        /// <summary>
        /// Does exactly what PenCommandExecuted does: ink mode, the shared pen attributes and the
        /// alpha-1 background.
        /// </summary>
        private void ColorCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            myInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            myInkCanvas.DefaultDrawingAttributes = _penAttributes;//下拉菜单的
            SolidColorBrush SolidColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01FFFFFF"));
            myInkCanvas.Background = SolidColor;            //背景色透明
            e.Handled = true;
        }
        /// <summary>
        /// 一级菜单中启动擦除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EraserCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            myInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            // A clone is needed because its colour is overwritten below; assigning _penAttributes
            // itself would give the pen that colour too.
            myInkCanvas.DefaultDrawingAttributes = _penAttributes.Clone();//下拉菜单的
            SolidColorBrush SolidColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01FFFFFF"));
            myInkCanvas.Background = SolidColor;            //背景色透明

            // Sets the ink colour to the nearly invisible background colour, so this "eraser"
            // paints over the ink with that colour instead of removing strokes.
            myInkCanvas.DefaultDrawingAttributes.Color = SolidColor.Color;
            e.Handled = true;
        }
        /// <summary>
        /// 一级菜单中启动鼠标模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseCommandExecuted(object sender, ExecutedRoutedEventArgs e)   //清屏，鼠标进入写模式，背景透明
        {
            // Clears every stroke, which Strokes_StrokesChanged records as a removal, and sets a
            // background with alpha 0; the editing mode is left as it was.
            SolidColorBrush SolidColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00FFFFFF"));
            myInkCanvas.Strokes.Clear();                //清空画面
            myInkCanvas.Background = SolidColor;            //背景色透明
            e.Handled = true;
        }

        /// <summary>
        /// 二级菜单中启动线条擦除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StrokeEraserCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // EraseByStroke removes a whole stroke on contact. _styles must be non-null here;
            // canvas_Loaded sets it on first load.
            myInkCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
            SolidColorBrush SolidColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01FFFFFF"));
            myInkCanvas.Background = SolidColor;            //背景色透明
            _styles.CurrentTool = PenStyles.ToolStyle.STROKE_ERASER;
            this.CloseStyles();
            e.Handled = true;
        }
        /// <summary>
        /// 二级菜单中启动点擦除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PointEraserCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // EraseByPoint cuts away only the part of a stroke under the eraser tip, whose size is
            // EraserShape, splitting the stroke where needed.
            myInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
            SolidColorBrush SolidColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01FFFFFF"));
            myInkCanvas.Background = SolidColor;            //背景色透明
            _styles.CurrentTool = PenStyles.ToolStyle.POINT_ERASER;
            CloseStyles();
            e.Handled = true;
        }
        /// <summary>
        /// 二级菜单中启动高亮笔
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HighlighterCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the shared _hiliteAttributes instance; the background is left as the previous
            // tool set it.
            myInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            myInkCanvas.DefaultDrawingAttributes = _hiliteAttributes;
            e.Handled = true;
        }
        /// <summary>
        /// 二级菜单启动套索选择功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LassoCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Select mode lets the user lasso strokes; SelectionChanged then copies the
            // selection's common attributes into the palette.
            myInkCanvas.EditingMode = InkCanvasEditingMode.Select;
            this.myInkCanvas.SelectionChanged += new System.EventHandler(this.Canvas_SelectionChanged);
            e.Handled = true;
        }
        /// <summary>
        /// 剪切和复制功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CutCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cut and Copy are enabled only while at least one stroke is selected.
            e.CanExecute = SomeStrokesSelected;
            e.Handled = true;
        }

        /// <summary>
        /// 粘贴功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (myInkCanvas == null)
            {
                e.CanExecute = false;

            }
            else
            {
                // CanPaste reports whether the clipboard holds data the InkCanvas can paste.
                e.CanExecute = myInkCanvas.CanPaste();
            }
            e.Handled = true;
        }
        /// <summary>
        /// 对已选择项操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CutCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // CutSelection moves the selected strokes to the clipboard and removes them, which
            // Strokes_StrokesChanged records for undo.
            myInkCanvas.CutSelection();
            e.Handled = true;
        }
        /// <summary>
        /// 复制已选择过的项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Puts the selection on the clipboard without changing the strokes.
            myInkCanvas.CopySelection();
            e.Handled = true;
        }
        /// <summary>
        /// 粘贴
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Paste places the clipboard content at _canvasLastClickPoint, the last press recorded
            // by canvas_PreviewMouseDown.
            myInkCanvas.Paste(_canvasLastClickPoint);   //修改声明点
            e.Handled = true;
        }
        /// <summary>
        /// 查看和编辑选中项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Canvas_SelectionChanged(object sender, EventArgs e)
        {
            // Runs on each selection change while Select mode is in use.
            ShowCommonStrokeAttributesInPalette();
        }
        /// <summary>
        /// 在面板显示选中项通用属性
        /// </summary>
        private void ShowCommonStrokeAttributesInPalette()
        {
            // Seeds colour, width and tip from the first selected stroke, then marks any that
            // differ among non-highlighter strokes: mixed colours become Transparent, mixed widths
            // 0 and mixed tips (StylusTip)(-1). Strokes of widths 10 and 5 therefore send
            // thickness 0. Highlighter strokes are skipped in the comparison, but the first stroke
            // seeds the values whatever it is.
            StrokeCollection strokes = myInkCanvas.GetSelectedStrokes();

            if (strokes.Count > 0)
            {
                StylusTip tip = strokes[0].DrawingAttributes.StylusTip;
                Color color = strokes[0].DrawingAttributes.Color;
                double width = strokes[0].DrawingAttributes.Width;

                if (_styles != null)
                {
                    foreach (Stroke item in strokes)
                    {
                        if (!item.DrawingAttributes.IsHighlighter)
                        {
                            if (item.DrawingAttributes.Color != color)
                            {
                                color = Colors.Transparent;
                            }
                            if (item.DrawingAttributes.Width != width)
                            {
                                width = 0;
                            }
                            if (item.DrawingAttributes.StylusTip != tip)
                            {
                                tip = (StylusTip)(-1);
                            }
                        }
                    }

                }
                _styles.SetPenColour(color);
                _styles.SetThickness(width);
                _styles.SetTip(tip);
            }
        }
        /// <summary>
        /// 显示二级弹出项菜单
        /// </summary>
        /// <param name="tool"></param>
        private void ShowStyles(PenStyles.ToolStyle tool)
        {
            // A new PenStyles is made whenever none exists or the current one is not visible, and
            // the change events of myPen and myColor are hooked up at that point. Those controls
            // raise the palette events; _styles only receives values through SetPenColour,
            // SetThickness, SetTip and SetHiliteColour.
            if (_styles == null || _styles.Visibility != Visibility.Visible)
            {
                _styles = new PenStyles();
                myPen.PenColourChanged += new PenDisk.PenColourChangedEventHandler(this._styles_PenColourChanged);
                myPen.HiliteColourChanged += new PenDisk.HiliteColourChangedEventHandler(this._styles_HiliteColourChanged);
                myPen.ThicknessChanged += new PenDisk.ThicknessChangedEventHandler(this._styles_ThicknessChanged);
                myPen.TipChanged += new PenDisk.TipChangedEventHandler(this._styles_TipChanged);
                myPen.EraseModeChanged +=new PenDisk.EraseModeChangedEventHandler(_styles_EraseModeChanged);

                myColor.ColourChanged += new ColorDick.ColourChangedEventHandler(this._stylesColor_PenColourChanged);

                if (myInkCanvas != null)
                {
                    myInkCanvas.Unloaded += new RoutedEventHandler(this.Canvas_Unloaded);
                }
            }
            // Sets the chosen tool and copies the canvas's current defaults into the palette.
            _styles.CurrentTool = tool;
            AttributesToStylesPallet(myInkCanvas.DefaultDrawingAttributes);
        }

        /// <summary>
        /// Applies the eraser mode chosen in the pen control straight to the canvas.
        /// </summary>
        private void _styles_EraseModeChanged(InkCanvasEditingMode mode)
        {
            myInkCanvas.EditingMode = mode;
        }


        /// <summary>
        /// 一级菜单的相关属性更改
        /// </summary>
        /// <param name="tip"></param>
        private void _styles_TipChanged(StylusTip tip)
        {
            // With no selection, the tip goes to the stored pen and to whatever attributes the
            // canvas is using now, highlighter included; with a selection, only non-highlighter
            // strokes change.
            StrokeCollection strokes = myInkCanvas.GetSelectedStrokes();
            if (strokes.Count == 0)
            {
                _penAttributes.StylusTip = tip;
                myInkCanvas.DefaultDrawingAttributes.StylusTip = tip;
            }
            else
            {
                foreach (Stroke item in strokes)
                {
                    if (!item.DrawingAttributes.IsHighlighter)
                    {
                        item.DrawingAttributes.StylusTip = tip;
                    }
                }
            }
        }

        /// <summary>
        /// 一级菜单的相关属性更改
        /// </summary>
        /// <param name="thickness"></param>
        private void _styles_ThicknessChanged(double thickness)
        {
            // Width and Height both take the value, so 6 gives a 6 × 6 tip; applied with no
            // selection while the highlighter is current, this also replaces its 5 × 25 shape.
            StrokeCollection strokes = myInkCanvas.GetSelectedStrokes();
            if (strokes.Count == 0)
            {
                _penAttributes.Width = thickness;
                _penAttributes.Height = thickness;
                myInkCanvas.DefaultDrawingAttributes.Width = thickness;
                myInkCanvas.DefaultDrawingAttributes.Height = thickness;
            }
            else
            {
                foreach (Stroke item in strokes)
                {
                    if (!item.DrawingAttributes.IsHighlighter)
                    {
                        item.DrawingAttributes.Width = thickness;
                        item.DrawingAttributes.Height = thickness;
                    }
                }
            }
        }

        private void _shape_ThicknessChanged(double thickness)
        {
            // The eraser panel's slider (1 to 50) sizes the point eraser, 50 × 50 at the start.
            myInkCanvas.EraserShape = new EllipseStylusShape(thickness, thickness);
        }

        /// <summary>
        /// 颜色盘更改颜色
        /// </summary>
        /// <param name="colour"></param>
        private void _stylesColor_PenColourChanged(System.Windows.Media.Color colour)
        {
            // Updates myPen's brush so the pen control shows the picked colour, then applies that
            // colour exactly as a pen-colour change would.
            myPen.PenBrush = new SolidColorBrush(colour);
            _styles_PenColourChanged(colour);
        }

        /// <summary>
        /// 一级菜单的相关属性更改
        /// </summary>
        /// <param name="colour"></param>
        private void _styles_PenColourChanged(System.Windows.Media.Color colour)
        {
            // With no selection, the stored pen takes the colour, and so do the live defaults
            // unless they are a highlighter; the eraser's clone is not a highlighter, so it takes
            // the colour as well. With a selection, only non-highlighter strokes are recoloured.
            StrokeCollection strokes = myInkCanvas.GetSelectedStrokes();
            if (strokes.Count == 0)
            {
                _penAttributes.Color = colour;
                if (!myInkCanvas.DefaultDrawingAttributes.IsHighlighter)
                    myInkCanvas.DefaultDrawingAttributes.Color = colour;
            }
            else
            {
                foreach (Stroke item in strokes)
                {
                    if (!item.DrawingAttributes.IsHighlighter)
                    {
                        item.DrawingAttributes.Color = colour;
                    }
                }
            }
        }

        private void _styles_HiliteColourChanged(System.Windows.Media.Color colour)
        {
            _hiliteAttributes.Color = colour;
            // The live defaults change only when the highlighter is the current tool.
            if (myInkCanvas.DefaultDrawingAttributes.IsHighlighter)
                myInkCanvas.DefaultDrawingAttributes.Color = colour;
        }

        /// <summary>
        /// 关闭一级菜单的二级菜单显示
        /// </summary>
        private void CloseStyles()
        {
            // The guard covers the canvas unloading or an eraser being chosen before any palette
            // has been created.
            if (_styles != null)
            {
                _styles.Close();
            }
        }
        #endregion

        #region 撤消和重做
        private void canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marks the end of one user gesture for the command items recorded from here on.
            _editingOperationCount++;
        }
        /// <summary>
        /// The new collections hold the same Stroke objects as e.Added and e.Removed, giving the
        /// command item its own lists; every change is queued with the current editing mode and
        /// operation count.
        /// </summary>
        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            //处理线条添加和移除事件。
            StrokeCollection addedStrokes = new StrokeCollection(e.Added);
            // Tags each added stroke with its position in Strokes so its place in the collection
            // is stored on the stroke itself.
            IndexAllStrokes(e.Added);   //把所有添加的笔划都添加索引

            StrokeCollection removedStrokes = new StrokeCollection(e.Removed);
            int index = -1;
            if (e.Removed.Count > 0 && e.Removed[0].GetPropertyDataIds().Count() > 0)
                index = (int)e.Removed[0].GetPropertyData(InkCanvasEditingModes.CommandItem.STROKE_INDEX_PROPERTY);
            InkCanvasEditingModes.CommandItem cmd = new InkCanvasEditingModes.StrokesAddedOrRemovedCI(_cmdStack, myInkCanvas.EditingMode, addedStrokes, removedStrokes, _editingOperationCount);
            _cmdStack.Enqueue(cmd);
        }
        /// <summary>
        /// 索引所有的线条
        /// </summary>
        /// <param name="added">要创建新索引的线条集合。 </param>
        private void IndexAllStrokes(StrokeCollection added)
        {
            // The added strokes are already in the collection when StrokesChanged fires, so adding
            // one stroke to a collection of three tags it with index 3.
            foreach (Stroke item in added)
            {
                int index = myInkCanvas.Strokes.IndexOf(item);
                item.AddPropertyData(InkCanvasEditingModes.CommandItem.STROKE_INDEX_PROPERTY, index);
            }
        }

        /// <param name="sender">引发该事件的 inkCanvas 元素。 </param>
        /// <param name="e">事件参数</param>
        private void canvas_SelectionMovingOrResizing(object sender, InkCanvasSelectionEditingEventArgs e)
        {
            // A selection dragged past the top or left edge is pulled back to 0 on that axis with
            // its size kept: Left -20, Top 15 becomes 0, 15. Each move or resize step is queued as
            // its own command item.
            Rect newRect = e.NewRectangle;
            Rect oldRect = e.OldRectangle;
            if (newRect.Top < 0 || newRect.Left < 0)
            {
                double left = (newRect.Left < 0 ? 0 : newRect.Left);
                double top = (newRect.Top < 0 ? 0 : newRect.Top);
                Rect r = new Rect(left, top, newRect.Width, newRect.Height);
                e.NewRectangle = r;
            }

            InkCanvasEditingModes.CommandItem cmd = new InkCanvasEditingModes.SelectionMovedOrResizedCI(_cmdStack, myInkCanvas.GetSelectedStrokes(), newRect, oldRect, _editingOperationCount);
            _cmdStack.Enqueue(cmd);
        }
        /// <summary>
        /// 撤销功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UndoCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled until the stack exists and has something to undo.
            e.CanExecute = _cmdStack != null && _cmdStack.CanUndo;
            e.Handled = true;
        }
        /// <summary>
        /// 撤销功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UndoCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The null check matches the one in UndoCommandCanExecute.
            if (_cmdStack != null)
                _cmdStack.Undo();
            e.Handled = true;
        }
        /// <summary>
        /// 重做功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RedoCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled until the stack exists and has something to redo.
            e.CanExecute = _cmdStack != null && _cmdStack.CanRedo;
            e.Handled = true;
        }
        /// <summary>
        /// 重做功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RedoCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_cmdStack != null)
                _cmdStack.Redo();
            e.Handled = true;
        }
        #endregion

        #region 功能实现调用

        /// <summary>
        /// Does nothing while _styles is null. A highlighter sends only _hiliteAttributes' colour,
        /// not the colour of the attributes passed in; a pen sends colour, Width as thickness and
        /// tip, and Height is not used.
        /// </summary>
        private void AttributesToStylesPallet(DrawingAttributes attributes)
        {
            if (_styles != null)
            {
                if (attributes.IsHighlighter)
                {
                    _styles.SetHiliteColour(_hiliteAttributes.Color);
                }
                else
                {
                    _styles.SetPenColour(attributes.Color);
                    _styles.SetThickness(attributes.Width);
                    _styles.SetTip(attributes.StylusTip);
                }
            }
        }
        #endregion

        #region   窗体外观显示

        /// <summary>
        /// Cancels any close, such as from Alt+F4, unless MenuItem_Click has set IsTrue first.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsTrue)
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Any change away from Maximized, minimize included, is turned back into Maximized and the
        /// window is shown and raised again.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState != System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
                TopMost();
                this.Show();
            }
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // IsTrue must be set before Close, or Window_Closing would cancel it; hiding the icon
            // keeps it from lingering in the notification area after exit.
            IsTrue = true;
            notifyIcon.Visible = false;
            this.Close();
        }
        //显示桌面
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Late-binds the Shell.Application COM object and calls ToggleDesktop, which minimizes
            // or restores the open windows; TopMost then raises the overlay again.
            Type shellType = Type.GetTypeFromProgID("Shell.Application");
            object shell = Activator.CreateInstance(shellType);
            shellType.InvokeMember("ToggleDesktop", System.Reflection.BindingFlags.InvokeMethod, null, shell, null);
            TopMost();
        }


        private void Top(bool Iint)
        {
            var myProc = Process.GetCurrentProcess();
            Process[] myProcess = Process.GetProcesses(Environment.MachineName);
            if (myProcess != null)
            {
                foreach (var process in myProcess)
                {
                    if (process.Id == myProc.Id) continue;
                    IntPtr myWnd = FindWindow(null, process.MainWindowTitle);
                    SetWindowPos(myWnd, -2, 0, 0, 0, 0, 0x0003 | 0x4000);

                    if (Iint)
                    {
                        PostMessage(myWnd, WM_SYSCOMMAND, SC_MINIMIZE, 0);
                    }
                }
            }
            myProcess = Process.GetProcesses();
            if (myProcess != null)
            {
                foreach (var process in myProcess)
                {
                    if (process.Id == myProc.Id) continue;
                    IntPtr myWnd = FindWindow(null, process.MainWindowTitle);
                    SetWindowPos(myWnd, -2, 0, 0, 0, 0, 0x0003 | 0x4000);

                    if (Iint)
                    {
                        PostMessage(myWnd, WM_SYSCOMMAND, SC_MINIMIZE, 0);
                    }
                }
            }

            var s = GetWindows.Load();
            foreach (var ss in s)
            {
                if (ss.Handle != handle && ss.Title != "dummyLayeredWnd" && ss.Title != "Program Manager" && ss.Title != "开始" && ss.Title.ToLower() != "start")
                {
                    SetWindowPos(ss.Handle, -2, 0, 0, 0, 0, 0x0003 | 0x4000);

                    if (Iint)
                    {
                        PostMessage(ss.Handle, WM_SYSCOMMAND, SC_MINIMIZE, 0);
                    }
                }
            }
            TopMost();
        }

        public void IconShow()
        {
            try
            {
                Version v = Application.ResourceAssembly.GetName().Version;
                string vstr = v.Major + "." + v.Minor + "." + v.Build;
                notifyIcon = new System.Windows.Forms.NotifyIcon();
                notifyIcon.BalloonTipText = "e用"; //设置程序启动时显示的文本
                notifyIcon.Text = "e用 V" + vstr;
                notifyIcon.Icon = veldaza.DallaVel.Use.Properties.Resources.use;//程序图标
                notifyIcon.Visible = true;

                //窗口右键菜单
                notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu();
                // The single context-menu entry runs item1_Click, which shuts the application
                // down.
                System.Windows.Forms.MenuItem menuone = new System.Windows.Forms.MenuItem("退出");
                menuone.Click += new System.EventHandler(item1_Click);
                notifyIcon.ContextMenu.MenuItems.Add(menuone);
                notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(notifyIcon_MouseClick);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Only a left click restores the overlay: visible, kept out of the taskbar, maximized and
        /// raised.
        /// </summary>
        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)   //任务栏图标点击动作
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                try
                {
                    this.Visibility = Visibility.Visible;
                    ShowInTaskbar = false;
                    this.WindowState = System.Windows.WindowState.Maximized;
                    notifyIcon.Visible = true;
                    TopMost();
                }
                catch (Exception ex)
                {

                }
            }

        }
        private void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }
        private void item1_Click(object sender, EventArgs e)
        {
            try
            {
                // The icon is hidden before Shutdown so it does not linger in the notification
                // area.
                notifyIcon.Visible = false;
                Application.Current.Shutdown();
            }
            catch (Exception exp)
            {
            }
        }
        #endregion

        #region  拖入文件到工具栏
        private void grid_Drop(object sender, System.Windows.DragEventArgs e)
        {
            try
            {
                // Only the first path is used when several files are dropped; a drag without
                // FileDrop data makes GetData return null, and the exception that follows ends up
                // in the catch.
                var v = ((Array)e.Data.GetData(System.Windows.DataFormats.FileDrop)).GetValue(0).ToString();
                //判断是否重复添加
                if (Globals.items.Count(p => p.AppUrl == v) > 0)
                {
                    return;
                }
                FileInfo fileInfo = new FileInfo(v);
                AppItemClass appitem = null;
                // Requires a dot after the first character: "Notepad.exe" gives i = 7 and the name
                // "Notepad", while "README" (-1) and ".hidden" (0) are rejected.
                var i = fileInfo.Name.LastIndexOf(".");
                if (i <= 0)
                {
                    return;
                }
                var s = fileInfo.Name.Substring(0, i);
                // The comparison is case-sensitive, so a file ending in ".EXE" matches neither
                // case and nothing is added; other extensions are ignored too.
                switch (fileInfo.Extension)
                {
                    case ".exe":
                        appitem = AppItemClass.Create();
                        appitem.MyName = s;
                        appitem.BitmapIcon = AppIcon.GetIcon(v);
                        appitem.AppUrl = v;
                        break;
                    case ".lnk":
                        // CreateShortcut on an existing .lnk path loads that shortcut, letting its
                        // TargetPath be read.
                        IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                        var shortcut = shell.CreateShortcut(v) as IWshRuntimeLibrary.IWshShortcut;
                        if (shortcut != null && !string.IsNullOrEmpty(shortcut.TargetPath))
                        {
                            // Duplicates are checked against the resolved target too, so a
                            // shortcut to an app already in the list is ignored.
                            if (Globals.items.Count(p => p.AppUrl == shortcut.TargetPath) > 0)
                            {
                                return;
                            }
                            appitem = AppItemClass.Create();
                            appitem.MyName = s;
                            appitem.BitmapIcon = AppIcon.GetIcon(shortcut.TargetPath);
                            appitem.AppUrl = shortcut.TargetPath;
                        }
                        break;
                }
                if (appitem != null)
                {
                    // The list is saved right after the item is added, so the new launcher
                    // persists.
                    Globals.items.Add(appitem);
                    AppItemClass.SetAppItems(Globals.items);
                }
            }
            catch (Exception ex)
            {

            }
        }
        private void grid_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
        }

        #endregion
        private void windows_Drop(object sender, System.Windows.DragEventArgs e)
        {
        }


        /// <summary>
        /// Rejects any drag that does not carry a RadioButton object, so files dragged over the
        /// canvas show the no-drop cursor.
        /// </summary>
        private void myInkCanvas_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(RadioButton)))
            {
                e.Effects = System.Windows.DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void myInkCanvas_Drop(object sender, System.Windows.DragEventArgs e)
        {
            IDataObject data = new DataObject();
            data = e.Data;
            if (data.GetDataPresent(typeof(RadioButton)))
            {
                RadioButton tbtn = new RadioButton();
                tbtn = (RadioButton)data.GetData(typeof(RadioButton));

            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Reasserts topmost placement whenever the window moves.
            TopMost();
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Whenever another window takes activation, the overlay raises itself back above it.
            TopMost();
        }

        /// <summary>
        /// Setting Topmost to true again does nothing once it is already true, so the direct
        /// SetWindowPos call with -1 is what raises the window again inside the topmost band; the
        /// flags keep its size and position and let the call return without waiting.
        /// </summary>
        private void TopMost()
        {
            this.Topmost = true;
            SetWindowPos(handle, -1, 0, 0, 0, 0, 0x0003 | 0x4000);
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the application at once.
            System.Windows.Application.Current.Shutdown();
        }
    }
}
