/*
 * Hosts the course-creation wizard: each constructor builds a CreateCourseViewModel from the
 * window itself, plus a course package ID in one overload, and makes it the data context.
 * CloseWindow asks for confirmation only while the view model reports step 2, and otherwise closes
 * at once.
 */
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.UILibrary.Controls;
using System.Windows;

namespace veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse
{
    /// <summary>
    /// CreateCourseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateCourseWindow : CustomerWindow
    {
        private CreateCourseViewModel createCourseViewModel = null;

        public CreateCourseWindow()
        {
            this.InitializeComponent();

            // Only the parameterless constructor shrinks the window to 500 for users whose level
            // is not 1; the package-ID constructor keeps the XAML height.
            if (Globals.LoginUserInfo.UserLevel != 1)
            {
                this.Height = 500;
            }

            createCourseViewModel = new CreateCourseViewModel(this);
            DataContext = createCourseViewModel;
        }

        public CreateCourseWindow(int coursePackageID)
        {
            InitializeComponent();
            createCourseViewModel = new CreateCourseViewModel(this, coursePackageID);
            DataContext = createCourseViewModel;

        }
        protected override void CloseWindow()
        {
            if (createCourseViewModel.CurrentStep == 2)
            {
                if (CustomerMssageBox.Question("你正在创建课程，确定退出？"))
                {
                    base.Close();
                }
            }
            else
            {
                base.Close();
            }
        }
    }
}
