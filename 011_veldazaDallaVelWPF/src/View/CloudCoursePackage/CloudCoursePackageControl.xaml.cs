/*
 * Keeps the cloud course package view's scrolling and list selection in step with
 * PageCloudCoursePackageViewModel.Instance. The constructor hooks PreviewMouseWheel so that wheel
 * input anywhere over the control moves scrollViewer. listbox_SelectionChanged makes the ListBoxes
 * found inside itemsControl behave as one list and writes the chosen SchoolAuthCourse, or null, to
 * CurrentSelectCoursePackage.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Model.CloudCoursePackage;

namespace veldaza.DallaVel.WPF.View.CloudCoursePackage
{
    /// <summary>
    /// CloudCoursePackageControl.xaml 的交互逻辑
    /// </summary>
    public partial class CloudCoursePackageControl : UserControl
    {
        public CloudCoursePackageControl()
        {
            InitializeComponent();
            // PreviewMouseWheel tunnels, so this handler sees each wheel turn before the inner
            // ListBoxes do.
            this.PreviewMouseWheel += new MouseWheelEventHandler(CloudCoursePackageControl_PreviewMouseWheel);
        }

        /// <summary>
        /// 滑轮滚动设置listbox的滚动条同步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloudCoursePackageControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive Delta means the wheel turned away from the user. A Delta of zero falls
            // into the else branch and scrolls down.
            if (e.Delta > 0)
            {
                // Each wheel event moves scrollViewer by two lines in that direction.
                scrollViewer.LineUp();
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
                scrollViewer.LineDown();
            }
        }

        /// <summary>
        /// 图片列表选中改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == null)
            {
                PageCloudCoursePackageViewModel.Instance.CurrentSelectCoursePackage = null;
            }
            else
            {
                // Only a SchoolAuthCourse counts as a selection. Any other item, or no selected
                // item, ends in the else branch and clears the view model's selection.
                SchoolAuthCourse course = (sender as ListBox).SelectedItem as SchoolAuthCourse;
                if (course != null)
                {
                    ///选中单击不能联合选中
                    List<ListBox> listBoxs = CommonMethod.FindVisualChild<ListBox>(itemsControl);

                    // Every other ListBox under itemsControl has its selection cleared, so only
                    // one course is selected across all the lists. This clearing runs before the
                    // course is stored, so if the cleared boxes raise this handler and write null,
                    // the course written afterwards is the value that remains.
                    foreach (ListBox item in listBoxs)
                    {
                        if (item != (sender as ListBox))
                        {
                            item.SelectedIndex = -1;
                        }
                    }

                    PageCloudCoursePackageViewModel.Instance.CurrentSelectCoursePackage = course;
                }
                else
                {
                    PageCloudCoursePackageViewModel.Instance.CurrentSelectCoursePackage = null;
                }
            }
        }
    }
}
