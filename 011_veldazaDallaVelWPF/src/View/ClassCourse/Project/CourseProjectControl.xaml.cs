/*
 * Lets users reorder a course-project tree by dragging items with the mouse or by a long touch,
 * keeping every move within one parent. Mouse-down and touch-down record the start point, and
 * touch-down also records the touched item and the time. The move handlers start a drag once the
 * pointer has travelled more than 20 units vertically, and then call SetDropMove. SetDropMove runs
 * a blocking DoDragDrop, during which the drop-target handlers highlight the hovered item and
 * record moveTargetItem. When the drop returns Move, the item is moved in the view model's list
 * and the new id order goes to SetUpDownDirectory.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// CourseProjectControl.xaml 的交互逻辑
    /// </summary>
    public partial class CourseProjectControl : UserControl
    {
        public CourseProjectControl()
        {
            InitializeComponent();
            // Works on the same view model instance as the other project controls in this folder.
            this.DataContext = CourseProjectViewModel.Instance;
        }

        /// <summary>
        /// Walks up from the clicked element to its TreeViewItem and focuses it, so the right
        /// button acts on the item under the pointer. The event is marked handled only when an item
        /// was found.
        /// </summary>
        private void TreeCoursePro_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Climbs visual parents until one's runtime type is exactly T, so subclasses of T are
        /// passed over. Returns null when the root is reached without a match.
        /// </summary>
        static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);
            return source;
        }
        private void ToalCountChanged(int toalCountChanged)
        {
        }

        private void DataPager_PageChanged(object sender, Control.DataPager.PageChangedEventArgs e)
        {
        }
        /// <summary>
        /// Start point of the current press or touch, in tree coordinates. The move handlers
        /// subtract its Y to get the drag direction and distance.
        /// </summary>
        private Point _lastMouseDown;

        /// <summary>
        /// Item being dragged. It is taken from the tree selection for the mouse, or from the
        /// touched container for touch, and the drop handlers compare against its ParentId.
        /// </summary>
        private TreeCourseProjectModel selectedItem;
        /// <summary>
        /// Item under the pointer at drop time. treeCoursePro_Drop sets it while DoDragDrop is
        /// running, and SetDropMove reads it after DoDragDrop returns.
        /// </summary>
        private TreeCourseProjectModel moveTargetItem;
        /// <summary>
        /// Container found under the finger at touch-down, used as the drag source item for touch
        /// drags.
        /// </summary>
        private TreeViewItem touchTreeViewItem;

        private void treeCoursePro_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The position is taken relative to the tree so that later move positions, also
                // taken against the tree, compare directly.
                _lastMouseDown = e.GetPosition(treeCoursePro);
                isDown = true;
            }
        }
        /// <summary>
        /// True between a left press and its release. Mouse moves only start a drag while it is
        /// set, so a move with the button held that did not begin with a press on the tree does
        /// nothing.
        /// </summary>
        bool isDown = false;

        private void treeCoursePro_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDown = false;
        }

        /// <summary>
        /// Timestamps of the last touch-down and the last touch-move, in milliseconds as given by
        /// the input events. Their difference decides whether a touch counts as a long press.
        /// </summary>
        int touchDownTime { get; set; }

        int touchMoveTime { get; set; }
        private void treeCoursePro_TouchDown(object sender, TouchEventArgs e)
        {
            touchTreeViewItem = GetNearestContainer(e.OriginalSource as UIElement);
            touchDownTime = e.Timestamp;
            _lastMouseDown = e.GetTouchPoint(treeCoursePro).Position;
        }

        private void treeCoursePro_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && isDown)
            {
                Point currentPosition = e.GetPosition(treeCoursePro);

                double topOrDownPosition = currentPosition.Y - _lastMouseDown.Y;
                // A drag starts only when the vertical distance exceeds 20. For example, a press
                // at Y=100 and a move to Y=115 gives 15, so nothing happens; a move to Y=125 gives
                // 25, so a downward drag starts. The sign of the difference is passed on as the
                // direction.
                if (Math.Abs(topOrDownPosition) > 20)
                {
                    // Moves that originate on a Thumb are left alone, so dragging one does not
                    // start a reorder.
                    Thumb thubm = e.OriginalSource as Thumb;
                    if (thubm == null)
                    {
                        SetDropMove(topOrDownPosition);
                    }
                }
            }
        }
        /// <summary>
        /// Tree item currently highlighted as the drop target. It is reset to white when the
        /// highlight moves elsewhere or a move completes.
        /// </summary>
        TreeViewItem moveTreeViewItem = null;
        private void treeCoursePro_TouchMove(object sender, TouchEventArgs e)
        {
            try
            {
                touchMoveTime = e.Timestamp;
                // Only a touch held for more than 450 ms before moving starts a drag, so short
                // swipes are not treated as drags.
                if (touchMoveTime - touchDownTime > 450)
                {
                    TouchPoint currentPosition = e.GetTouchPoint(treeCoursePro);
                    double topOrDownPosition = currentPosition.Position.Y - _lastMouseDown.Y;
                    if (Math.Abs(topOrDownPosition) > 20)
                    {
                        Thumb thubm = e.OriginalSource as Thumb;
                        if (thubm == null)
                        {
                            // isTouch makes the dragged item come from the touched container
                            // rather than from the tree selection.
                            SetDropMove(topOrDownPosition, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
        /// <summary>
        /// Drives one whole drag: it picks the dragged item, runs a blocking DoDragDrop, then
        /// applies the move if the drop target accepted it. Only the sign of topOrDownPosition
        /// matters: positive places the item after the target, otherwise before it.
        /// </summary>
        private void SetDropMove(double topOrDownPosition,bool isTouch = false)
        {
            try
            {
                if (isTouch)
                {
                    if (touchTreeViewItem == null)
                        return;
                    selectedItem = touchTreeViewItem.DataContext as TreeCourseProjectModel;
                }
                else
                {
                    selectedItem = (TreeCourseProjectModel)treeCoursePro.SelectedItem;
                }
                if (selectedItem != null)
                {
                    // A fresh TreeViewItem is used as the drag source so that its GiveFeedback
                    // event can set the custom cursor for this drag.
                    TreeViewItem container = new TreeViewItem();
                    container.GiveFeedback += Container_GiveFeedback;
                    // Dragging a top-level item first collapses every top-level container, so only
                    // top-level rows are shown during the drag.
                    if (selectedItem.Level == 0)
                    {
                        foreach (var item in treeCoursePro.Items)
                        {
                            DependencyObject o = treeCoursePro.ItemContainerGenerator.ContainerFromItem(item);
                            TreeViewItem model = o as TreeViewItem;
                            model.IsExpanded = false;
                        }
                    }
                    // Returns after the drop. The result is Move only when treeCoursePro_Drop
                    // accepted a sibling, and in that case moveTargetItem was set during the drag.
                    var dragType = DragDrop.DoDragDrop(container, selectedItem, DragDropEffects.Move);
                    if (dragType == DragDropEffects.Move)
                    {
                        if (moveTargetItem != null)
                        {
                            if (selectedItem.Level == 0 && moveTargetItem.Level == 0)
                            {
                                // Removing the item before looking up the target index makes the
                                // index valid for the shortened list. Example: in [A,B,C],
                                // dragging A down onto C removes A to give [B,C]; C is at 1, the
                                // positive direction makes it 2, and the result is [B,C,A].
                                // Dragging C up onto A gives index 0 and [C,A,B].
                                CourseProjectViewModel.Instance.TreeProjectList.Remove(selectedItem);
                                int index = CourseProjectViewModel.Instance.TreeProjectList.IndexOf(moveTargetItem);
                                if (topOrDownPosition > 0)
                                { index++; }
                                CourseProjectViewModel.Instance.TreeProjectList.Insert(index, selectedItem);
                                UpDownDirectoryModel upDownDirectoryModel = new UpDownDirectoryModel();
                                // The ids, in their new order, are handed to the view model.
                                upDownDirectoryModel.PackageDirIds = CourseProjectViewModel.Instance.TreeProjectList.Select(a => a.Id).ToList();
                                CourseProjectViewModel.Instance.SetUpDownDirectory(upDownDirectoryModel);
                            }
                            else
                            {
                                // A non-top-level item's parent is searched for only in the
                                // top-level list by ParentId. If no parent matches, nothing moves.
                                TreeCourseProjectModel parent = CourseProjectViewModel.Instance.TreeProjectList.FirstOrDefault(p => p.Id == selectedItem.ParentId);
                                if (parent != null)
                                {
                                    parent.TreeCourseProjectModelList.Remove(selectedItem);
                                    int index = parent.TreeCourseProjectModelList.IndexOf(moveTargetItem);
                                    if (topOrDownPosition > 0)
                                    { index++; }
                                    parent.TreeCourseProjectModelList.Insert(index, selectedItem);
                                    UpDownDirectoryModel upDownDirectoryModel = new UpDownDirectoryModel();
                                    upDownDirectoryModel.PackageDirIds = parent.TreeCourseProjectModelList.Select(a => a.Id).ToList();
                                    CourseProjectViewModel.Instance.SetUpDownDirectory(upDownDirectoryModel);
                                }
                            }
                            // Clears the last drop-target highlight after a successful move.
                            if (moveTreeViewItem != null)
                                moveTreeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Rejects the drop by default. It accepts it as Move only for a different item with the
        /// same ParentId as the dragged one, and that result is what DoDragDrop returns in
        /// SetDropMove.
        /// </summary>
        private void treeCoursePro_Drop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            TreeViewItem currentItem = GetNearestContainer(e.OriginalSource as UIElement);
            if (currentItem != null)
            {
                moveTargetItem = currentItem.DataContext as TreeCourseProjectModel;
                if (moveTargetItem.ParentId == selectedItem.ParentId && moveTargetItem.Id != selectedItem.Id)
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
        }


        /// <summary>
        /// Returns the element itself if it is a TreeViewItem, otherwise the nearest TreeViewItem
        /// ancestor. Returns null when there is none, or when the parent chain leaves UIElements.
        /// </summary>
        private TreeViewItem GetNearestContainer(UIElement element)
        {
            TreeViewItem container = element as TreeViewItem;
            while ((container == null) && (element != null))
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                container = element as TreeViewItem;
            }

            return container;
        }

        /// <summary>
        /// Moves the grey highlight to the item under the pointer. It refuses the drop when no item
        /// is there, or when that item's ParentId differs from the dragged one's. Accepted
        /// positions keep whatever effect the event already carries.
        /// </summary>
        private void treeCoursePro_CheckDropTarget(object sender, DragEventArgs e)
        {
            if (moveTreeViewItem != null)
                moveTreeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            moveTreeViewItem = GetNearestContainer(e.OriginalSource as UIElement);
            if (moveTreeViewItem != null)
            {
                moveTreeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#efefef"));
                TreeCourseProjectModel treeCourseProjectModel = moveTreeViewItem.DataContext as TreeCourseProjectModel;
                if (treeCourseProjectModel.ParentId != selectedItem?.ParentId)
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Loaded on first use from the application's resources and reused for later drags.
        /// </summary>
        private Cursor customCursor = null;
        /// <summary>
        /// Shows the custom cursor while a move is allowed. Otherwise it restores the default
        /// cursors and clears the highlight, because the pointer is over a refused target.
        /// </summary>
        private void Container_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.Move)
            {
                if (customCursor == null)
                {
                    Uri resourcePath = new Uri("Resources/CursorResource/DropCorsor.cur", System.UriKind.Relative);
                    var resourceInfo = Application.GetResourceStream(resourcePath);
                    System.IO.Stream stream = resourceInfo.Stream;
                    customCursor = new Cursor(stream);
                }
                e.UseDefaultCursors = false;
                System.Windows.Input.Mouse.SetCursor(customCursor);
            }
            else
            {
                if (moveTreeViewItem != null)
                    moveTreeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                e.UseDefaultCursors = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// A ContextMenu is not part of its owner's visual tree and does not inherit its
        /// DataContext, so the button's DataContext is copied to it before it opens.
        /// </summary>
        private void toggle_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton tb = sender as System.Windows.Controls.Primitives.ToggleButton;
            tb.ContextMenu.DataContext = tb.DataContext;
            tb.ContextMenu.IsOpen = true;
        }
    }
}
