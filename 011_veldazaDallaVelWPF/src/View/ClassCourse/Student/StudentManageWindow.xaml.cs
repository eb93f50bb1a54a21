/*
 * Shows the open course's groups and students, bound to the shared
 * StudentManageViewModel.Instance, so the window displays whatever state that instance already
 * holds.
 */
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Student;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Student
{
    /// <summary>The open course's groups and students (StudentManageViewModel).</summary>
    public partial class StudentManageWindow : CustomerWindow
    {
        public StudentManageWindow()
        {
            InitializeComponent();
            DataContext = StudentManageViewModel.Instance;
        }
    }
}
