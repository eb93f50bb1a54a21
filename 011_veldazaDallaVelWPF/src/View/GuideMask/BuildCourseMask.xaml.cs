/*
 * Shows a guide overlay for building a course; its button records the CoursePackageBuildCourseMask
 * guide step as handled through CommonMethod.SetGuideMaskStatus.
 */
using veldaza.DallaVel.WPF.Model;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.GuideMask
{
    /// <summary>
    /// BuildCourseMask.xaml 的交互逻辑
    /// </summary>
    public partial class BuildCourseMask : UserControl
    {
        public BuildCourseMask()
        {
            InitializeComponent();
        }

        private void CustomerButton_Click(object sender, RoutedEventArgs e)
        {
            Common.CommonMethod.SetGuideMaskStatus(GuideMaskEnum.CoursePackageBuildCourseMask);
        }
    }
}
