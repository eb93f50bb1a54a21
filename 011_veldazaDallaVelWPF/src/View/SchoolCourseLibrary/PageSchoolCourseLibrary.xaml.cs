/*
 * Code-behind for a page that binds itself to the shared PageSchoolCourseLibraryViewModel instance
 * once it has loaded outside the designer.
 */
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.ViewModel.SchoolCourseLibrary;

namespace veldaza.DallaVel.WPF.View.SchoolCourseLibrary
{
    /// <summary>
    /// PageSchoolCourseLibrary.xaml 的交互逻辑
    /// </summary>
    public partial class PageSchoolCourseLibrary : Page
    {
        public PageSchoolCourseLibrary()
        {
            InitializeComponent();
            this.Loaded += PageSchoolCourseLibrary_Loaded;
        }

        void PageSchoolCourseLibrary_Loaded(object sender, RoutedEventArgs e)
        {
            // The check waits for Loaded because Window.GetWindow only finds a host window once
            // the page is in a window's tree.
            if (!Globals.IsInDesignMode(Window.GetWindow(this)))
            {
                this.DataContext = PageSchoolCourseLibraryViewModel.Instance;
            }
        }

    }
}
