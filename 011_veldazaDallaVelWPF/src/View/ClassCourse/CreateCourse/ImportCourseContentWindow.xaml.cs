/*
 * Lets the user pick project packages to import from the shared
 * ImportCourseContentViewModel.Instance. Both the cancel button and CloseWindow hide the window
 * rather than close it, so the same window object can be shown again. Two check-box handlers
 * select or clear every item in the list named by the box's Tag, which is Cloud, School or Course.
 */
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse
{
    /// <summary>
    /// ImportCourseContentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImportCourseContentWindow : CustomerWindow
    {
        public bool IsResult { get; set; }

        public ImportCourseContentWindow()
        {
            InitializeComponent();
            // Every instance binds to the same singleton view model, so selections made here are
            // the ones any other code sees through Instance.
            this.DataContext = ImportCourseContentViewModel.Instance;
        }

        private void btnCance_Click(object sender, RoutedEventArgs e)
        {
            base.Hide();
        }

        protected override void CloseWindow()
        {
            base.Hide();
        }

        private void AllCheck_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // The box is forced back to checked; a Tag that is null or is none of the three names
            // leaves every list as it was.
            cb.IsChecked = true;
            if (cb.Tag==null)
            {
                return;
            }
            switch (cb.Tag.ToString())
            {
                case "Cloud":
                    foreach (var item in ImportCourseContentViewModel.Instance.CloudProjectPackageList)
                    {
                        item.IsSelected = true;
                    }
                    break;
                case "School":
                    foreach (var item in ImportCourseContentViewModel.Instance.SchoolProjectPackageList)
                    {
                        item.IsSelected = true;
                    }
                    break;
                case "Course":
                    foreach (var item in ImportCourseContentViewModel.Instance.MyCourseProjectPackageList)
                    {
                        item.IsSelected = true;
                    }
                    break;
            }
        }

        private void UnCheck_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // Resets the caption and forces the box back to unchecked before clearing, so the
            // clear runs again each time the box is checked.
            cb.Content = "全选";
            cb.IsChecked = false;
            if (cb.Tag == null)
            {
                return;
            }
            switch (cb.Tag.ToString())
            {
                case "Cloud":
                    foreach (var item in ImportCourseContentViewModel.Instance.CloudProjectPackageList)
                    {
                        item.IsSelected = false;
                    }
                    break;
                case "School":
                    foreach (var item in ImportCourseContentViewModel.Instance.SchoolProjectPackageList)
                    {
                        item.IsSelected = false;
                    }
                    break;
                case "Course":
                    foreach (var item in ImportCourseContentViewModel.Instance.MyCourseProjectPackageList)
                    {
                        item.IsSelected = false;
                    }
                    break;
            }
        }
    }
}
