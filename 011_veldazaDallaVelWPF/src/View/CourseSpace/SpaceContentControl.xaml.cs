/*
 * Hosts the course-space content page and binds it to the shared
 * PageCourseSpaceViewModel.Instance, so it shares state with every other user of that instance.
 */
using veldaza.DallaVel.WPF.ViewModel.CourseSpace;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.CourseSpace
{
    /// <summary>
    /// SpaceContentControl.xaml 的交互逻辑
    /// </summary>
    public partial class SpaceContentControl : System.Windows.Controls.Page
    {
        public SpaceContentControl()
        {
            InitializeComponent();
            this.DataContext = PageCourseSpaceViewModel.Instance;
        }
    }
}
