/*
 * Loads a user control's XAML layout, then collapses the row named rowHide to zero height for any
 * logged-in user whose UserLevel is not 1.
 */
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse
{
    /// <summary>
    /// CreateCourseOneStep.xaml 的交互逻辑
    /// </summary>
    public partial class CreateCourseOneStep : UserControl
    {
        public CreateCourseOneStep()
        {
            InitializeComponent();
            if (Globals.LoginUserInfo.UserLevel != 1)
            {
                rowHide.Height=new System.Windows.GridLength(0);
            }
        }
    }
}
