/*
 * Shows the virtual realia items in a list box that switches between a lay style and a list style,
 * and turns mouse gestures on it into actions. A press released within 200 ms opens a folder's
 * update dialog or launches a file's executable. A press dragged more than 50 pixels starts a
 * drag-and-drop that moves a file into a folder, updating both the view model's top-level list and
 * the folder data in RealiaFolderCore. The fields selectedItem and moveTargetItem carry the
 * dragged and target items between SetDropMove and the drop handlers.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using veldaza.DallaVel.TrainingCenter.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// VirtualRealiaView.xaml 的交互逻辑
    /// </summary>
    public partial class VirtualRealiaView : UserControl
    {
        /// <summary>
        /// Static, and written by every constructor before InitializeComponent, so the last view
        /// built sets the column count shared by all instances.
        /// </summary>
        public static int ListBoxColumns=4;
        public VirtualRealiaView()
        {
            // Four columns need both a ratio above 1.6 and a width of at least 1680; a 1440-wide
            // screen gets three whatever its ratio.
            if ((App.ScreenX/App.ScreenY)>1.6 &&App.ScreenX>=1680)
            {
                ListBoxColumns = 4;
            }
            else
            {
                ListBoxColumns = 3;
            }
            InitializeComponent();
            // A folder click sends RealiaRoomUpdate from this same view, so it reaches the update
            // dialog through this registration.
            Messenger.Default.Register<object>(this, "RealiaRoomCreate", RealiaRoomCreate);
            Messenger.Default.Register<RealiaItemModel>(this, "RealiaRoomUpdate", RealiaRoomUpdate);
            this.DataContext = VirtualRealiaViewModel.Instance;
            this.Loaded += VirtualRealiaView_Loaded;
            rbLay.Checked += Radio_Checked;
            rbList.Checked += Radio_Checked;


            // The soft dog notice is hidden once at least one product code is present and shown
            // while the list is empty.
            if (Globals.SoftDogProductCodeList.Count >= 1)
            {
                softDogTextBlock.Visibility = Visibility.Collapsed;

            }
            else
            {
                softDogTextBlock.Visibility = Visibility.Visible;

            }
        }

        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            var rdo = sender as RadioButton;
            if (rdo == null)
            {
                return;
            }
            // The button is matched by its Name, and the style comes from the fields cached in
            // VirtualRealiaView_Loaded.
            if (rdo.Name == "rbLay")
            {
                this.listBox.Style = listBoxLayStyle;
            }
            if (rdo.Name == "rbList")
            {
                this.listBox.Style = listBoxListStyle;
            }
        }

        /// <summary>
        /// The payload is ignored; ShowDialog blocks until the create dialog closes.
        /// </summary>
        private void RealiaRoomCreate(object obj)
        {
            RealiaRoomCreateView realiaView = new RealiaRoomCreateView();
            realiaView.ShowDialog();
        }

        private void RealiaRoomUpdate(RealiaItemModel obj)
        {
            RealiaRoomUpdateView realiaView = new RealiaRoomUpdateView(obj);
            realiaView.ShowDialog();
        }

        #region 使用触控设备会有兼容问题
        Style listBoxLayStyle;
        Style listBoxListStyle;
        void VirtualRealiaView_Loaded(object sender, RoutedEventArgs e)
        {
            // Both list styles are looked up once and kept for Radio_Checked.
            listBoxLayStyle = this.FindResource("RealiaListBoxLay") as Style;
            listBoxListStyle = this.FindResource("RealiaListBoxList") as Style;
        }

        private int FlagBeginTime { get; set; }
        private int FlagEndTime { get; set; }
        private int touchDownTime { get; set; }
        private int touchMoveTime { get; set; }
        /// <summary>
        /// Runs on the drag source from SetDropMove; while a move is allowed it shows the drop
        /// cursor, loaded on first use and cached in customCursor.
        /// </summary>
        private void Container_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.Move)
            {
                if (customCursor == null)
                {
                    Stream cursorStream = Application.GetResourceStream(
                        new Uri("Resources/DropCorsor.cur", UriKind.Relative)).Stream;
                    customCursor = new Cursor(cursorStream);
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
        /// Walks up the visual tree to the first ListBoxItem, returning null when the drop lands
        /// outside any item.
        /// </summary>
        private ListBoxItem GetNearestContainer(UIElement element)
        {
            ListBoxItem container = element as ListBoxItem;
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
        bool isDown;
        Point lastMouseDown;
        bool IsStarting;
        /// <summary>
        /// A move is accepted only onto an item whose FileCode differs from the dragged one, so
        /// dropping an item on itself gives None; the target is kept in moveTargetItem for
        /// SetDropMove.
        /// </summary>
        void listBox_Drop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            ListBoxItem targetItem = GetNearestContainer(e.OriginalSource as UIElement);
            if (targetItem != null)
            {
                moveTargetItem = targetItem.DataContext as RealiaItemModel;
                if (moveTargetItem.FileCode != selectedItem.FileCode)
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
        }

        void listBox_PreviewDrop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            ListBoxItem targetItem = GetNearestContainer(e.OriginalSource as UIElement);
            if (targetItem != null)
            {
                moveTargetItem = targetItem.DataContext as RealiaItemModel;
                if (moveTargetItem.FileCode != selectedItem.FileCode)
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
        }


        /// <summary>
        /// Position feeds the drag distance test in listBox_PreviewMouseMove, and the timestamp
        /// feeds the click test on release.
        /// </summary>
        void listBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                lastMouseDown = e.GetPosition(listBox);
                isDown = true;
                FlagBeginTime = e.Timestamp;
            }
        }
        void listBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDown = false;
            FlagEndTime = e.Timestamp;

            // Timestamps are in milliseconds: a press at 1000 released at 1150 is a click, while a
            // release at 1250 is not.
            if ((FlagEndTime - FlagBeginTime) < 200)
            {
                RealiaItemModel item = (RealiaItemModel)listBox.SelectedItem;
                if (item == null)
                {
                    return;
                }
                if (item.RealiaType == "Folder")
                {
                    Messenger.Default.Send(item, "RealiaRoomUpdate");
                }
                else
                {
                    String bCode = item.UserVbDesItem.vbCode;
                    String bName = item.UserVbDesItem.vbName;
                    // For vbCode "A1" and vbName "Lab" this gives
                    // UserDataPath\Data\Download\A1\Lab.exe.
                    String path = Path.Combine(Globals.UserDataPath + "\\Data\\Download\\", bCode + "\\" + bName + ".exe");
                    UnitySocketCenter.Instance.StartUnity(path);


                }
            }
            // Selection is cleared on every release, so each press starts with nothing selected.
            listBox.SelectedIndex = -1;
        }
        /// <summary>
        /// 在鼠标移动过程中发起拖动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && isDown)
            {
                Point curMouseDown = e.GetPosition(listBox);
                double deltaX = curMouseDown.X - lastMouseDown.X;
                double deltaY = curMouseDown.Y - lastMouseDown.Y;

                // Either axis past 50 pixels starts a drag: 60 right and 10 down qualifies, but 40
                // by 40 does not.
                if (Math.Abs(deltaX) > 50 || Math.Abs(deltaY) > 50)
                {
                    // Presses on a Thumb, such as a scroll bar thumb, are left to that control.
                    if (e.OriginalSource is System.Windows.Controls.Primitives.Thumb)
                    {
                        return;
                    }
                    SetDropMove();
                }
            }
        }

        Cursor customCursor;
        RealiaItemModel moveTargetItem;
        RealiaItemModel selectedItem;
        /// <summary>
        /// 拖动事件
        /// </summary>
        private void SetDropMove(bool isTouch = false)
        {
            // An exception anywhere below, including from First when no folder matches, is caught
            // and ignored.
            try
            {
                if (isTouch)
                {
                    if (touchItem == null)
                    {
                        listBox.SelectedIndex = -1;
                        return;
                    }
                    // A touch drag takes its item from touchItem; with none, the drag is abandoned
                    // and the selection cleared.
                    selectedItem = touchItem.DataContext as RealiaItemModel;
                }
                else
                {
                    selectedItem = (RealiaItemModel)listBox.SelectedItem;
                } 
                if (selectedItem != null)
                {
                    // Folders cannot be dragged.
                    if (selectedItem.RealiaType == "Folder")
                    {
                        listBox.SelectedIndex = -1;
                        touchItem = null;
                        return;
                    }
                    // A fresh ListBoxItem serves only as the drag source so that
                    // Container_GiveFeedback can set the cursor.
                    ListBoxItem container = new ListBoxItem();
                    container.GiveFeedback += Container_GiveFeedback;
                    // DoDragDrop blocks until the drop finishes and returns Move only when a drop
                    // handler accepted the target.
                    if (DragDrop.DoDragDrop(container, selectedItem, DragDropEffects.Move) == DragDropEffects.Move)
                    {
                        if (moveTargetItem != null)
                        {
                            // Dropping onto a file moves nothing; only a folder target receives
                            // the item.
                            if (moveTargetItem.RealiaType == "File")
                            {
                                listBox.SelectedIndex = -1;
                                touchItem = null;
                                return;
                            }
                            moveTargetItem.Items.Add(selectedItem);
                            // The folder is found by matching its FolderId to the target's FileId.
                            RealiaFolderModel folderModel = RealiaFolderCore.Instance.Folders.First(x => x.FolderId == moveTargetItem.FileId);
                            #region 移动文件 - 同步实景室文件夹
                            // The vb entry is added only when no entry with the same vbId is
                            // already present, so repeated moves add no duplicates.
                            if (folderModel.VbList.All(x => x.vbId != selectedItem.UserVbDesItem.vbId))
                            {
                                folderModel.VbList.Add(selectedItem.UserVbDesItem);
                            }
                            #endregion
                            // Removing the item from the top-level collection takes it out of the
                            // list box once it sits in the folder.
                            VirtualRealiaViewModel.Instance.RealiaItemModels.Remove(selectedItem);
                        }
                    }
                    // Clearing the cached cursor makes the next drag load it again.
                    customCursor = null;
                    container.GiveFeedback -= Container_GiveFeedback;
                    listBox.SelectedIndex = -1;

                    touchItem = null;
                }

            }
            catch (Exception)
            {
            }

        }
        #endregion
        /// <summary>
        /// The item a touch drag starts from; SetDropMove reads it for touch drags and clears it
        /// after each drag.
        /// </summary>
        ListBoxItem touchItem;
    }


}
