using System.Windows.Controls;
using veldaza.DallaVel.TrainingCenter.ViewModel;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// 学员的课程: the courses the student has joined, and joining another by its code.
    /// </summary>
    public partial class StuMyCoursesView : UserControl
    {
        public StuMyCoursesView()
        {
            InitializeComponent();
            DataContext = new StuMyCoursesViewModel();
        }
    }
}
