/*
 * A modal-style dialog that builds its own CoursesAddTaskViewModel as its data context. It forces
 * a list item to become selected on any mouse press and closes itself once disabled. It marks its
 * lifetime with integer messages on the "MagicControl" token: 91 after initialization and 92 while
 * closing, after the view model has been cleaned up.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// CoursesAddTaskView.xaml 的交互逻辑
    /// </summary>
    public partial class CoursesAddTaskView : Window
    {

        private CoursesAddTaskViewModel viewModel;//创建窗体的VM


        public CoursesAddTaskView()
        {
            InitializeComponent();
            this.viewModel = new CoursesAddTaskViewModel();//生成窗体的VM
            this.DataContext = viewModel;//来绑定数据
            this.IsEnabledChanged += Window_IsEnabledChanged;
        }
        //单击了元素
        private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as ListBoxItem).IsSelected = true;
            // Handled stays false, so the press still reaches the item's normal handling after
            // selection is forced.
            e.Handled = false;
        }
        //窗体被禁用时 关闭
        private void Window_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to disabled closes the window; becoming enabled again does nothing.
            if ((bool)e.NewValue == false)
            {
                this.Close();
            }
        }
        //清理窗体资源
        protected override void OnClosing(CancelEventArgs e)
        {
            viewModel.Cleanup();
            base.OnClosing(e);
            Messenger.Default.Send<int>(92, "MagicControl");
        }
        // override window Initialized. 重写窗体加载
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Messenger.Default.Send<int>(91, "MagicControl");
        }
    }
}
