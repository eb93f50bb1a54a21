/*
 * Code-behind for the teaching task resource list control. It only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.SchoolCourseLibrary
{
    /// <pbr>
    /// 授课任务资源列表控件
    /// </pbr>
    public partial class TaskListControl : UserControl
    {
        public TaskListControl()
        {
            InitializeComponent();
        }
    }
}
