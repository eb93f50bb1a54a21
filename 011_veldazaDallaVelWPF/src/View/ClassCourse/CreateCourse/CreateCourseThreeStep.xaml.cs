/*
 * Code-behind for a user control that only loads its XAML layout when constructed.
 */
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse
{
    /// <summary>
    /// CreateCourseThreeStep.xaml 的交互逻辑
    /// </summary>
    public partial class CreateCourseThreeStep : UserControl
    {
        public CreateCourseThreeStep()
        {
            InitializeComponent();
        }
    }
}
