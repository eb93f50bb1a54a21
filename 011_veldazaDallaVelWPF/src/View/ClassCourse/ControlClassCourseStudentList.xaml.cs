/*
 * Code-behind for a student list user control that only loads its XAML layout; it sets no data
 * context, so its bindings use the one inherited from its parent.
 */
using veldaza.DallaVel.WPF.Common;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse
{
    /// <summary>
    /// ControlClassCourseStudentList.xaml 的交互逻辑
    /// </summary>
    public partial class ControlClassCourseStudentList : System.Windows.Controls.UserControl
    {
        public ControlClassCourseStudentList()
        {
            InitializeComponent();
        }
    }
}
