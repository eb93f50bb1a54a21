using System.Windows;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// Marks a homework: the students who handed it in, each one's work, and the teacher's grade and
    /// comment (HomeworkAppraiseViewModel). A homework that has ended can be read but not marked.
    /// </summary>
    public partial class HomeworkAppraiseWindow : CustomerWindow
    {
        public HomeworkAppraiseWindow(int taskId, ActivityStatusEnum status)
        {
            InitializeComponent();
            DataContext = new HomeworkAppraiseViewModel(taskId);
            btnConfirm.Visibility = status == ActivityStatusEnum.End ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
