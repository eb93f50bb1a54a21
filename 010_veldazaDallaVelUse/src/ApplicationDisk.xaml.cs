/*
 * Shows the shared app item list, starts an item's file when the mouse is released over it, and
 * lets the user drag an item onto the delete target to remove it. A press records the grid and
 * start point, and a move past the system drag distance starts the drag with an adorner and shows
 * the delete target. A drop on the delete target removes the item from Globals.items and passes
 * the list to AppItemClass.SetAppItems. The handlers share gridRadioBtn, which is set on press and
 * cleared on release.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;

namespace veldaza.DallaVel.Use
{
    /// <summary>
    /// ApplicationDisk.xaml 的交互逻辑
    /// </summary>
    public partial class ApplicationDisk : UserControl
    {
        public delegate void ItemMouseDown();
        public delegate void ItemMouseUp();
        public delegate void ItemDrap();
        /// <summary>
        /// 应用列视图模型
        /// </summary>
        private AppClsViewModel applcsviewmodel;
        /// <summary>
        /// 用于标识当前拖动的网格
        /// </summary>
        private Grid gridRadioBtn;

        /// <summary>
        /// Press position in this control's coordinates, compared on each move to decide whether a
        /// drag begins.
        /// </summary>
        private Point dragStartPoint;

        /// <summary>
        /// Layer that holds the drag adorner, so QueryContinueDrag can refresh it while the drag
        /// runs.
        /// </summary>
        private AdornerLayer mAdornerLayer;
        public ApplicationDisk()
        {
            InitializeComponent();
            applcsviewmodel = new AppClsViewModel();
            // Binding waits until Loaded, so Globals.items is read when the control is shown
            // rather than when it is built.
            this.Loaded += ApplicationDisk_Loaded;
            
        } 

        /// <summary>
        /// 加载事件
        /// </summary>
        private void ApplicationDisk_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The view model gets the same collection instance, so a removal in del_Drop shows
                // up in the bound view.
                applcsviewmodel.Items = Globals.items;
                this.DataContext = applcsviewmodel;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 鼠标左键按下拖拽
        /// </summary>
        private void RadioButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // Set to null when the sender is not a Grid, and the move handler then starts no drag.
            gridRadioBtn = sender as Grid;
            dragStartPoint = e.GetPosition(this);
            // Marks the press handled, so handlers for the bubbling MouseLeftButtonDown are not
            // raised for it.
            e.Handled = true;


        }

        /// <summary>
        /// 鼠标左键up,执行
        /// </summary>
        private void RadioButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (gridRadioBtn != null)
            {
                gridRadioBtn = null;
            }
            var grid = sender as Grid;
            if (grid != null)
            {
                var item = grid.DataContext as AppItemClass;
                // Only an item whose AppUrl names an existing file is started.
                if (item!=null&&File.Exists(item.AppUrl))//判断文件是否存在
                {
                    Process.Start(item.AppUrl);//通过当前程序打开文件程序
                }
            }
        }

        /// <summary>
        /// 鼠标滑动
        /// </summary>
        private void RadioButton_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                // Hides the delete target whenever a move arrives with the button up, such as
                // after a drag has ended.
                del.Visibility = Visibility.Collapsed;
                return;
            }

            if (gridRadioBtn == null)
            {
                return;
            }
            var currentPoint = e.GetPosition(this);
            // Starting a drag needs movement on only one axis. If both thresholds were 4, a move
            // of 3 right and 2 down starts nothing, while a move of 5 right starts a drag.
            if (Math.Abs(currentPoint.X - dragStartPoint.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(currentPoint.Y - dragStartPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            del.Visibility = Visibility.Visible;

            var adorner = new DragDropAdorner(gridRadioBtn, 70, 30);

            mAdornerLayer = AdornerLayer.GetAdornerLayer(this);

            mAdornerLayer.Add(adorner);

            var dataObj = new DataObject(gridRadioBtn.DataContext);
            // DoDragDrop blocks until the drop or cancel, so the adorner is removed only after the
            // drag is over.
            DragDrop.DoDragDrop(gridRadioBtn, dataObj, DragDropEffects.Move);
            mAdornerLayer.Remove(adorner);

        }

        /// <summary>
        /// 拖动更新
        /// </summary>
        private void Grid_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (gridRadioBtn != null)
            {
                // Runs repeatedly during the drag, redrawing the adorner as the pointer moves.
                mAdornerLayer.Update();
            }
        }

        /// <summary>
        /// 执行删除操作
        /// </summary>
        private void del_Drop(object sender, DragEventArgs e)
        {
            if (gridRadioBtn != null)
            {
                // The removed item comes from the grid recorded at press time, not from the
                // dropped data.
                var item = gridRadioBtn.DataContext as AppItemClass;
                Globals.items.Remove(item);
                AppItemClass.SetAppItems(Globals.items);
                del.Visibility = Visibility.Collapsed;
            }
        }
    }
}
