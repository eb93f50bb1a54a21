/*
 * Code-behind for a WPF user control whose only logic is loading its XAML-defined layout through
 * InitializeComponent in its constructor.
 */
using veldaza.DallaVel.WPF.Control;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse
{
    /// <summary>
    /// CreateCourseTwoStep.xaml 的交互逻辑
    /// </summary>
    public partial class CreateCourseTwoStep : UserControl
    {
        public CreateCourseTwoStep()
        {
            InitializeComponent();
        }
    }
}
