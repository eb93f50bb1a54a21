using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Student
{
    /// <summary>
    /// Picks students who are in no group into the group being edited (StudentGroupViewModel's
    /// CurrentSelectGroup); its buttons hand the window to the view model's OK and cancel commands.
    /// </summary>
    public partial class GroupAddStudent : CustomerWindow
    {
        public GroupAddStudent()
        {
            InitializeComponent();
            DataContext = StudentGroupViewModel.Instance;
        }
    }
}
