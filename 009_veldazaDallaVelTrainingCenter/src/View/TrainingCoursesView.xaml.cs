/*
 * Teacher course-center view: a course list that can be reordered by dragging, a collapsible first
 * column, and message handlers that open dialogs for adding courses and tasks, editing a course
 * and publishing exercises, or switch between the course and record grids. A mouse or touch
 * gesture on the list starts a drag of a course, and the drop handlers record the target and set
 * the effect. After a Move result, the course is moved within the view model's CourseItems, every
 * Order is renumbered from 1, and the new Id sequence is sent on a background task. Messenger
 * handlers live between Loaded and Unloaded, while the splitter button is wired only once.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using NLog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// 云上实训课程中心
    /// </summary>
    public partial class TrainingCoursesView : UserControl
    {
        #region 参数
        /// <summary>
        /// Guards the splitter-button hookup so that repeated Loaded events attach
        /// btnGrdSplitter_Click only once.
        /// </summary>
        private bool initSplitter = false;
        /// <summary>
        /// Width of the first course column before it was collapsed to 10, restored when the button
        /// is clicked again.
        /// </summary>
        GridLength m_WidthCache;
        TrainingCoursesViewModel trainingCoursesViewModel;
        /// <summary>
        /// Drag cursor, created from the resource stream on the first Move feedback and reused
        /// afterwards.
        /// </summary>
        private System.Windows.Input.Cursor customCursor = null;
        /// <summary>
        /// Set by a left press and cleared on release; a mouse drag can start only while it is
        /// true.
        /// </summary>
        private bool isDown;
        /// <summary>
        /// Press or touch-down point relative to listCourse, the origin for the 20-pixel vertical
        /// drag threshold.
        /// </summary>
        private Point lastMouseDown;
        /// <summary>
        /// Course under the last drop, written by the drop handlers and read after DoDragDrop
        /// returns.
        /// </summary>
        private CourseItemModel moveTargetItem;
        /// <summary>
        /// Course being dragged, taken from the list selection for a mouse drag or from touchItem
        /// for a touch drag.
        /// </summary>
        private CourseItemModel selectedItem;
        /// <summary>
        /// List item under the last touch-down, or null when the touch did not start on an item.
        /// </summary>
        private ListBoxItem touchItem;
        #endregion
        #region 构造
        private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 构造
        /// </summary>
        public TrainingCoursesView()
        {
            InitializeComponent();
            
            // These handlers are registered on every Loaded and removed on Unloaded, so a view
            // that is shown again registers afresh.
            this.Loaded += (sender, e) => { 
                #region 事件
                Messenger.Default.Register<object>(this, "AddTask", AddTask);
                Messenger.Default.Register<TaskItemModel>(this, "PublishTask", PublishTask);
                Messenger.Default.Register<object>(this, "AddItem", AddItem);
                Messenger.Default.Register<CourseItemModel>(this, "UpdateItem", UpdateItem);
                Messenger.Default.Register<int>(this, "ShowRecord", ShowRecord);
                #endregion
                #region 列表伸缩
                if (initSplitter)
                    return;

                // The expand button lives inside the splitter's template, so it is looked up by
                // name on Loaded, when the template has been applied.
                var btnExpend = gsSplitterr.Template.FindName("btnExpend", gsSplitterr) as Button;
                if (btnExpend != null)
                {
                    btnExpend.Click += btnGrdSplitter_Click;
                }
                initSplitter = true;
                #endregion
            };
            this.Unloaded += (sender, e) => { Messenger.Default.Unregister(this); };

            trainingCoursesViewModel = new TrainingCoursesViewModel();
            this.DataContext = trainingCoursesViewModel;
        }
        #endregion
        #region 静态方法
        /// <summary>
        /// Walks up visual parents until it finds an element whose exact type is T; subclasses of T
        /// do not match. It returns null when no such ancestor exists.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source) where T : UIElement
        {
            while (source != null && source.GetType() != typeof(T))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            return source;
        }
        #endregion
        #region 实例方法
        /// <summary>
        /// 增加课程
        /// </summary>
        /// <param name="obj"></param>
        void AddItem(object obj)
        {
            CoursesAddItemView UI = new CoursesAddItemView();
            UI.ShowDialog();
        }
        /// <summary>
        /// 增加任务
        /// </summary>
        /// <param name="obj"></param>
        void AddTask(object obj)
        {
            CoursesAddTaskView UI = new CoursesAddTaskView();
            UI.ShowDialog();
        }
        /// <summary>
        /// 展开列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGrdSplitter_Click(object sender, RoutedEventArgs e)
        {
            // The column toggles between 10 and the cached width. For example, a first click
            // stores 300 in m_WidthCache and sets 10, and the next click restores 300.
            var width = gridCourse.ColumnDefinitions[0].Width;
            var width10 = new GridLength(10);
            if (width.Equals(width10))
            {
                gridCourse.ColumnDefinitions[0].Width = m_WidthCache;
            }
            else
            {
                m_WidthCache = gridCourse.ColumnDefinitions[0].Width;
                gridCourse.ColumnDefinitions[0].Width = width10;
            }
        }
        /// <summary>
        /// 焦点转移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listCourse_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right press focuses the item under the pointer and marks the event handled, so the
            // press is not routed further once an item is found.
            var item = VisualUpwardSearch<ListBoxItem>(e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
            {
                item.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// 发布练习
        /// </summary>
        /// <param name="obj"></param>
        void PublishTask(TaskItemModel obj)
        {
            // Status 1 marks a published task; such tasks are left unchanged.
            if (obj.Status == 1)
                return;
            // 故障诊断: the teacher chooses the fault points the exercise publishes.
            if (obj.TaskType == 2)
            {
                new CoursesPublishView(obj).ShowDialog();
                return;
            }

            // Other task types ask for confirmation, then create the exercise from the task Id and
            // type. Status becomes 1 only on success, so after a failure the guard above lets the
            // task be published again.
            if (JMessageBox.ShowDialog(true, null, "确认发布练习吗？", null))
            {
                var taskCore = new TaskCore();

                var param = new CreateVirToolExerciseParam
                {
                    VirToolTaskId = obj.Id,
                    TaskType = obj.TaskType
                };

                var result = taskCore.CreateVirToolExercise(param);
                if (result)
                {
                    obj.Status = 1;
                }
                else
                {
                    JMessageBox.Show(true, "练习发布失败。");
                }
            }
        }
        /// <summary>
        /// 展示成绩记录
        /// </summary>
        /// <param name="obj"></param>
        void ShowRecord(int obj)
        {
            // Only 1 (course grid) and 2 (record grid) have an effect; other values leave both
            // grids unchanged.
            if (obj == 1)
            {
                gridCourse.Visibility = Visibility.Visible;
                gridRecord.Visibility = Visibility.Collapsed;
            }
            if (obj == 2)
            {
                gridCourse.Visibility = Visibility.Collapsed;
                gridRecord.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 修改课程
        /// </summary>
        /// <param name="obj"></param>
        void UpdateItem(CourseItemModel obj)
        {
            CoursesManageView UI = new CoursesManageView(obj);
            UI.ShowDialog();
        }
        #endregion
        /// <summary>
        /// touchDownTime and touchMoveTime hold TouchEventArgs timestamps in milliseconds; their
        /// difference is how long the touch has been held.
        /// </summary>
        private int touchDownTime
        {
            get;
            set;
        }

        private int touchMoveTime
        {
            get;
            set;
        }
        /// <summary>
        /// 拖拽容器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Container_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // The custom cursor replaces the default cursors only while the effect is Move.
            // Marking the event handled tells WPF not to apply its own feedback.
            if (e.Effects == DragDropEffects.Move)
            {
                if (customCursor == null)
                {
                    var reosuceInfo = Application.GetResourceStream(new Uri("Resources/DropCorsor.cur", System.UriKind.Relative));
                    customCursor = new System.Windows.Input.Cursor(reosuceInfo.Stream);
                }
                e.UseDefaultCursors = false;
                Mouse.SetCursor(customCursor);
            }
            else
            {
                e.UseDefaultCursors = true;
            }
            e.Handled = true;
        }
        /// <summary>
        /// 查找项目
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        ListBoxItem GetNearestContainer(UIElement element)
        {
            // Returns the element itself when it is a ListBoxItem, otherwise the nearest
            // ListBoxItem ancestor. It returns null when the walk reaches a parent that is not a
            // UIElement, or the tree root.
            var container = element as ListBoxItem;

            while ((container == null) && (element != null))
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                if (element is ListBoxItem)
                {
                    container = element as ListBoxItem;
                    break;
                }
            }

            return container;
        }
        /// <summary>
        /// 释放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listCourse_Drop(object sender, DragEventArgs e)
        {
            // Effects starts as None and becomes Move only when the drop lands on a course other
            // than the dragged one. DoDragDrop in SetDropMove returns this effect, so a drop on
            // the same course or outside any item reorders nothing.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            var owner = GetNearestContainer(e.OriginalSource as UIElement);
            if (owner != null)
            {
                moveTargetItem = owner.DataContext as CourseItemModel;
                if (moveTargetItem != null && selectedItem != null && moveTargetItem.Id != selectedItem.Id)
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
        }
        /// <summary>
        /// 预释放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listCourse_PreviewDrop(object sender, DragEventArgs e)
        {
            // Same check as listCourse_Drop, made during the tunnelling phase of the drop.
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            var owner = GetNearestContainer(e.OriginalSource as UIElement);
            if (owner != null)
            {
                moveTargetItem = owner.DataContext as CourseItemModel;
                if (moveTargetItem != null && selectedItem != null && moveTargetItem.Id != selectedItem.Id)
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
        }
        /// <summary>
        /// 预鼠标左键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listCourse_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Recorded relative to listCourse, the same frame the move handler measures
                // against.
                lastMouseDown = e.GetPosition(listCourse);
                isDown = true;
            }
        }
        /// <summary>
        /// 预鼠标左键弹起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listCourse_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the flag means a move with the button held, after a press that started
            // outside the list's preview handler, does not start a drag.
            isDown = false;
        }
        /// <summary>
        /// 预鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listCourse_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts once the pointer has moved more than 20 pixels vertically from the
            // press point, unless the move comes from a Thumb. For example, a press at Y 100
            // followed by Y 125 gives +25, a downward drag; Y 78 gives -22, an upward one.
            if (e.LeftButton == MouseButtonState.Pressed && isDown)
            {
                var currentPosition = e.GetPosition(listCourse);
                var topOrDownPosition = (currentPosition.Y - lastMouseDown.Y);
                if (Math.Abs(topOrDownPosition) > 20
                    && !(e.OriginalSource is Thumb))
                {
                    SetDropMove(topOrDownPosition);
                }
            }
        }
        /// <summary>
        /// 触摸按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listCourse_TouchDown(object sender, TouchEventArgs e)
        {
            // Records where and when the touch began. If the touch missed every list item,
            // touchItem is null and SetDropMove returns without dragging.
            touchItem = GetNearestContainer(e.OriginalSource as UIElement);

            touchDownTime = e.Timestamp;
            lastMouseDown = e.GetTouchPoint(listCourse).Position;
        }
        /// <summary>
        /// 触摸移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listCourse_TouchMove(object sender, TouchEventArgs e)
        {
            try
            {
                touchMoveTime = e.Timestamp;
                // A touch counts as a drag only when held more than 450 ms and moved more than 20
                // pixels vertically. For example, touch-down at 1000 and a move at 1500 gives 500,
                // which passes the time check.
                if (touchMoveTime - touchDownTime > 450)
                {
                    var currentPosition = e.GetTouchPoint(listCourse).Position;
                    var topOrDownPosition = (currentPosition.Y - lastMouseDown.Y);
                    if (Math.Abs(topOrDownPosition) > 20
                        && !(e.OriginalSource is Thumb))
                    {
                        SetDropMove(topOrDownPosition, true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }
        /// <summary>
        /// 设置鼠标悬停样式
        /// </summary>
        /// <param name="topOrDownPosition"></param>
        /// <param name="isTouch"></param>
        private void SetDropMove(double topOrDownPosition, bool isTouch = false)
        {
            try
            {
                // A touch drag takes the course under the finger; a mouse drag takes the list's
                // current selection.
                if (isTouch)
                {
                    if (touchItem == null)
                    {
                        return;
                    }

                    selectedItem = touchItem.DataContext as CourseItemModel;
                }
                else
                {
                    selectedItem = listCourse.SelectedItem as CourseItemModel;
                }
                if (selectedItem != null)
                {
                    // A new ListBoxItem serves as the drag source, which is why
                    // Container_GiveFeedback is attached to it. DoDragDrop returns only when the
                    // drop ends, with the effect set by the drop handlers.
                    var toDragger = new ListBoxItem();
                    toDragger.GiveFeedback += Container_GiveFeedback;

                    var doEffects = DragDrop.DoDragDrop(toDragger, selectedItem, DragDropEffects.Move);
                    if (doEffects == DragDropEffects.Move)
                    {
                        if (moveTargetItem == null)
                            return;//目标项为空，则先排除，目标项不为空，在进行后面的项目排序

                        var sourceIndex = trainingCoursesViewModel.CourseItems.IndexOf(selectedItem);
                        var targetIndex = trainingCoursesViewModel.CourseItems.IndexOf(moveTargetItem);
                        // Dragging down places the item after the target and dragging up places it
                        // before. Move already lands the item after a target that sits below it,
                        // so the index only steps forward for a target above the source, and it is
                        // clamped to the last slot.
                        if (topOrDownPosition > 0 && sourceIndex > targetIndex)
                        {
                            // Example: with source 3, target 1 and a positive offset, targetIndex
                            // becomes 2, and Move(3, 2) leaves the course right after the target;
                            // with a negative offset, Move(3, 1) puts it before the target.
                            targetIndex++;
                        }
                        if (targetIndex == trainingCoursesViewModel.CourseItems.Count)
                        {
                            targetIndex--;
                        }
                        trainingCoursesViewModel.CourseItems.Move(sourceIndex, targetIndex);
                        // Orders are rewritten as 1-based list positions, so the course now at
                        // index 0 gets Order 1.
                        foreach (var item in trainingCoursesViewModel.CourseItems)
                        {
                            var orderIndex = trainingCoursesViewModel.CourseItems.IndexOf(item);
                            item.Order = orderIndex + 1;
                        }
                        // The local order is already updated before the new Id sequence is sent on
                        // a background task, and this code does not use the call's result.
                        Task.Factory.StartNew(() =>
                        {
                            var core = new CourseCore();
                            var isSuccess = core.UpDownProject(trainingCoursesViewModel.CourseItems.Select(x => x.Id).ToList());
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }
    }
}
