/*
 * Opens the group exercise score record window and binds it to the shared
 * GroupExerciseScoreRecordViewModel instance, so everything it displays comes from that binding.
 */
using System.Windows.Controls;
using veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// GroupExerciseScoreRecordControl.xaml 的交互逻辑
    /// </summary>
    public partial class GroupExerciseScoreRecordControl : CustomerWindow
    {
        /// <summary>
        /// 小组作业题成绩记录
        /// </summary>
        public GroupExerciseScoreRecordControl()
        {
            InitializeComponent();
            // The singleton is bound, so every window opened this way shows the same view model
            // state.
            this.DataContext = GroupExerciseScoreRecordViewModel.Instance;
        }
    }
}
