/*
 * Shows the course-space guide overlay; its button passes GuideMaskEnum.CourseSpaceMask to
 * CommonMethod.SetGuideMaskStatus so that step's status is recorded.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.GuideMask
{
    /// <summary>
    /// CourseSpaceMask.xaml 的交互逻辑
    /// </summary>
    public partial class CourseSpaceMask : UserControl
    {
        public CourseSpaceMask()
        {
            InitializeComponent();
        }

        private void CustomerButton_Click(object sender, RoutedEventArgs e)
        {
            Common.CommonMethod.SetGuideMaskStatus(GuideMaskEnum.CourseSpaceMask);
        }
    }
}
