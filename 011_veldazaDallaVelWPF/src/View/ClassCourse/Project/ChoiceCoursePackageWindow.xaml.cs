/*
 * Dialog for picking course packages, bound to the shared ChoiceCoursePackageViewModel.Instance.
 * The two checkbox handlers set or clear IsSelected on every item in that view model's
 * SelectCourseProList. Because the view model is a single shared instance, those flags stay on the
 * shared models after the window closes. The close button and the cancel button both end the
 * dialog with DialogResult false.
 */
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using veldaza.UILibrary.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// ChoiceCoursePackageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChoiceCoursePackageWindow : CustomerWindow
    {
        public ChoiceCoursePackageWindow()
        {
            InitializeComponent();
            this.ContentRendered += ChoiceCoursePackageWindow_ContentRendered;
        }

        void ChoiceCoursePackageWindow_ContentRendered(object sender, EventArgs e)
        {
            // The DataContext is assigned only after the first render, so the bindings fill in
            // once the window is already drawn.
            this.DataContext = ChoiceCoursePackageViewModel.Instance;
        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnCance_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }



        /// <summary>
        /// On the select-all box's Checked event, this keeps the box checked and marks every
        /// package in the shared list as selected.
        /// </summary>
        private void AllCheck_Checked(object sender, RoutedEventArgs e)
        {
            CustomerCheckBox checkBox = sender as CustomerCheckBox;
            checkBox.IsChecked = true;
            
            foreach (MajorCoursePackageModel pro in ChoiceCoursePackageViewModel.Instance.SelectCourseProList)
            {
                pro.IsSelected = true;
            }
        }

        /// <summary>
        /// Although it runs on Checked, this resets the box's label to "全选" and unchecks it.
        /// Unchecking raises Unchecked rather than Checked, so the handler does not run again, and
        /// every package is deselected.
        /// </summary>
        private void UnCheck_Checked(object sender, RoutedEventArgs e)
        {
            CustomerCheckBox checkBox = sender as CustomerCheckBox;
            checkBox.Content = "全选";
            checkBox.IsChecked = false;
            
            foreach (MajorCoursePackageModel pro in ChoiceCoursePackageViewModel.Instance.SelectCourseProList)
            {
                pro.IsSelected = false;
            }
        }
    }
}
