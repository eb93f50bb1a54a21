/*
 * Shows the course-space import view: it binds to the view model's add-resources instance and
 * keeps the navigation strip scrolled to its right end.
 */
using veldaza.DallaVel.WPF.ViewModel.CourseSpace;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.CourseSpace
{
    /// <summary>
    /// ImportCourseSpaceControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImportCourseSpaceControl : System.Windows.Controls.UserControl
    {
        public ImportCourseSpaceControl()
        {
            // The field is reset before AddResourcesInstance is read for the data context.
            // DataContext is assigned before InitializeComponent, so XAML bindings resolve as soon
            // as the elements are created.
            PageCourseSpaceViewModel._addResourcesInstance = null;
            this.DataContext = PageCourseSpaceViewModel.AddResourcesInstance;
            InitializeComponent();
        }

        private void NavigateListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs on every selection change, including selections made from code.
            this.scroNavigate.ScrollToRightEnd();
        }
    }
}
