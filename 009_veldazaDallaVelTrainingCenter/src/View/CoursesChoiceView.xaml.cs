/*
 * A window that creates its own CoursesChoiceViewModel as its data context and closes when its
 * Leave button is clicked or when it is disabled. It forces a list item to become selected on any
 * mouse press. Around its lifetime it sends integers on the "MagicControl" token: 91 after
 * initialization and 92 while closing, after the view model's Cleanup has run.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// CoursesChoiceView.xaml 的交互逻辑
    /// </summary>
    public partial class CoursesChoiceView : Window
    {
        private CoursesChoiceViewModel viewModel;//创建窗体的VM


        public CoursesChoiceView()
        {
            InitializeComponent();
            this.viewModel = new CoursesChoiceViewModel();//生成窗体的VM
            this.DataContext = viewModel;//来绑定数据
            this.IsEnabledChanged += Window_IsEnabledChanged;
        }


        /// <summary>
        /// 关闭窗体。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Leave_Click(object sender, RoutedEventArgs e)
        {
            // Close goes through OnClosing, so leaving this way also cleans up the view model and
            // sends 92.
            this.Close();

        }//单击了元素
        private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as ListBoxItem).IsSelected = true;
            // Handled stays false, so the press continues to the item's own handling after it is
            // selected.
            e.Handled = false;
        }
        //窗体被禁用时 关闭
        private void Window_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the switch to disabled closes the window; re-enabling is ignored.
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
