/*
 * Keeps the import view's scrolling and list selection in step with
 * ImportCloudCoursePackageViewModel.ImportResourceInstance, in the same way as the non-import
 * course package control. Wheel input is caught in the tunnelling PreviewMouseWheel and turned
 * into two-line steps of scrollViewer. Selection changes in any ListBox inside itemsControl clear
 * the others and then store the chosen SchoolAuthCourse, or null, as CurrentSelectCoursePackage.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Model.CloudCoursePackage;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;
using veldaza.DallaVel.WPF.Common;

namespace veldaza.DallaVel.WPF.View.CloudCoursePackage
{
    /// <summary>
    /// ImportCloudCoursePackageControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImportCloudCoursePackageControl : UserControl
    {
        public ImportCloudCoursePackageControl()
        {
            InitializeComponent();
            // The handler is attached to the whole control, so the wheel scrolls scrollViewer even
            // while the pointer is over an inner ListBox.
            this.PreviewMouseWheel += new MouseWheelEventHandler(ImportCloudCoursePackageControl_PreviewMouseWheel);
        }

        /// <summary>
        /// 滑轮滚动设置listbox的滚动条同步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportCloudCoursePackageControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A Delta above zero scrolls up. A Delta of zero or below scrolls down.
            if (e.Delta > 0)
            {
                // Two LineUp calls make one wheel event move two lines.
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
            // A null sender clears the import selection without looking at any ListBox.
            if (sender == null)
            {
                ImportCloudCoursePackageViewModel.ImportResourceInstance.CurrentSelectCoursePackage = null;
            }
            else
            {
                // The selected item must be a SchoolAuthCourse to be taken. An empty selection or
                // another type clears CurrentSelectCoursePackage.
                SchoolAuthCourse course = (sender as ListBox).SelectedItem as SchoolAuthCourse;
                if (course != null)
                {
                    ///选中单击不能联合选中
                    List<ListBox> listBoxs = CommonMethod.FindVisualChild<ListBox>(itemsControl);

                    // Selection is cleared in every ListBox except the sender, so a click never
                    // leaves two courses selected in different lists. The course is stored only
                    // after this loop, so it wins over any null written while the other boxes
                    // clear.
                    foreach (ListBox item in listBoxs)
                    {
                        if (item != (sender as ListBox))
                        {
                            item.SelectedIndex = -1;
                        }
                    }

                    ImportCloudCoursePackageViewModel.ImportResourceInstance.CurrentSelectCoursePackage = course;
                }
                else
                {
                    ImportCloudCoursePackageViewModel.ImportResourceInstance.CurrentSelectCoursePackage = null;
                }
            }


        }
    }
}
