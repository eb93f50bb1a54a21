/*
 * Hosts the course task management view and binds it to the same shared project view model
 * instance that the other project controls use.
 */
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// CourseTaskManage.xaml 的交互逻辑
    /// </summary>
    public partial class CourseTaskManage : UserControl
    {
        public CourseTaskManage()
        {
            InitializeComponent();
            this.DataContext = CourseProjectViewModel.Instance;
        }

    }
}
