/*
 * Shows one course's content by pointing the shared teaching-activity and classroom-performance
 * view models at the course id, then binding a fresh CourseContentViewModel as the data context.
 * Clicking the student area opens a modal student management window, for teachers only, after
 * loading the shared student view model for the stored id. Clicking a tab opens a teaching-data
 * report page in a browser dialog. Teachers get a course-wide report; other users get a
 * per-student report built from the logged-in user's id.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.View.ClassCourse.Student;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Student;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using veldaza.Communication;

namespace veldaza.DallaVel.WPF.View.ClassCourse
{
    /// <summary>
    /// CourseContentControl.xaml 的交互逻辑
    /// </summary>
    public partial class CourseContentControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Course id captured at construction; both click handlers build their requests from it.
        /// </summary>
        private int courseID { get; set; }

        public CourseContentControl(Model.MyCourseInfo currentCourse)
        {
            this.courseID = currentCourse.Id;
            InitializeComponent();
            // These view models are single shared instances, so constructing this control
            // retargets them to this course, and the most recently constructed control's course is
            // the one they hold.
            TeachingActivityViewModel.Instance.CourseID = currentCourse.Id;
            // The classroom performance tab shows this course's ranking.
            ClassroomPerformanceViewModel.Instance.Initializetion(currentCourse.Id);
            // Unlike the shared instances above, each control gets its own content view model.
            this.DataContext = new CourseContentViewModel(currentCourse);
        }

        /// <summary>
        /// 查看学生信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the teacher role opens student management; for any other user the click does
            // nothing.
            if (GlobalVariable.IsETeacher)
            {
                // Called before the window is created, so the shared view model is already set to
                // this course when the modal window opens.
                StudentManageViewModel.Instance.Initializetion(courseID);
                StudentManageWindow sm = new StudentManageWindow();
                sm.ShowDialog();
            }
        }


        /// <summary>
        /// 教学数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The index is read before the dialog opens and written back just before it, keeping
            // the tab selection as it was when the click began.
            int index = this.tabControl.SelectedIndex;

            string url = TerminalPool.WebApiAddress2 + "/report/";
            if (GlobalVariable.IsETeacher)
            {
                // Example: a teacher viewing course 42 gets the base address followed by
                // /report/CourseClient?id=42.
                url += "CourseClient?id=" + courseID;
            }
            else
            {
                // Example: user 7 in course 42 gets the base address followed by
                // /report/StudentCourseClient?id=7&courseid=42.
                url += string.Format("StudentCourseClient?id={0}&courseid={1}", Globals.LoginUserInfo.UserId, courseID);
            }

            this.tabControl.SelectedIndex = index;
            TestAndExerciseWebBrower.ShowWebBrowerDialog(url, "教学数据");
        }
    }
}
