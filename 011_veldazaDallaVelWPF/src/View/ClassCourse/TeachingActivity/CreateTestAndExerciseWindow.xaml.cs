using System;
using System.Windows;
using log4net;
using veldaza.Communication;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// Creates a test or exercise of a course, or edits one: its title and settings, then the
    /// platform's exercise editor page in TestAndExerciseWebBrower. result is true once the editor
    /// page has saved and closed itself.
    /// </summary>
    public partial class CreateTestAndExerciseWindow : CustomerWindow
    {
        /// <summary>The editor's task type of tests and exercises.</summary>
        private const int TestTaskType = 4;

        private readonly int courseId;

        /// <summary>The exercise edited, 0 for a new one.</summary>
        private readonly int exerciseId;

        public bool result = false;

        /// <summary>A new test, composed in the way mode names.</summary>
        public CreateTestAndExerciseWindow(CreateTestMode mode, int courseId, int exerciseId)
        {
            InitializeComponent();
            this.courseId = courseId;
            this.exerciseId = exerciseId;
            txtTitle.Text = "测试" + DateTime.Now.ToString("yyyyMMdd-HHmmssf");
        }

        /// <summary>An exercise of the course to edit; its settings are read from the platform.</summary>
        public CreateTestAndExerciseWindow(int courseId, int exerciseId, int directoryId)
        {
            InitializeComponent();
            this.courseId = courseId;
            this.exerciseId = exerciseId;
            Title = "编辑测试练习";
            CubeExerciseInfo exercise = TerminalPool.Read<CubeExerciseInfo>(TerminalPool.CommandList["GetCubeExerciseById"].SetValue(exerciseId.ToString()));
            if (exercise != null)
            {
                txtTitle.Text = exercise.Name;
                cbTime.IsChecked = exercise.TimeLimit > 0;
                txtTime.Text = (exercise.TimeLimit ?? 0).ToString();
                cbAnonymous.IsChecked = !exercise.IsValidate;
                cbViewAnswer.IsChecked = exercise.TimeToViewAnswer == 1;
                cbAllowRedo.IsChecked = exercise.IsAllowRedo;
            }
        }

        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string title = txtTitle.Text.Trim();
                if (string.IsNullOrWhiteSpace(title))
                {
                    Globals.ShowToolTip("请输入标题");
                    return;
                }
                int timeLimit = 0;
                if (cbTime.IsChecked == true && (!int.TryParse(txtTime.Text, out timeLimit) || timeLimit < 5 || timeLimit > 99))
                {
                    CustomerMssageBox.Info("限时为5至99分钟");
                    return;
                }
                string url = string.Format("{0}openexercise/Edit?execid={1}&tasktype={2}&courseid={3}&title={4}&timelimit={5}&anony={6}&viewanswer={7}&allowredo={8}&isDisorder={9}&client=1&userid={10}",
                    TerminalPool.WebApiAddress2, exerciseId, TestTaskType, courseId, Uri.EscapeDataString(title), timeLimit,
                    cbAnonymous.IsChecked == true ? 1 : 0, cbViewAnswer.IsChecked == true ? 1 : 0, cbAllowRedo.IsChecked == true ? 1 : 0,
                    cbDisorder.IsChecked == true ? 1 : 0, Globals.LoginUserInfo.UserId);
                // A paper composed by hand: the editor's requests for questions from the bank or from an
                // import open ManualTestWindow on that tab, which hands them back to the editor.
                TestAndExerciseWebBrower.ShowWebBrowerDialog(url, title, () => new ManualTestWindow(1).ShowDialog(), () => new ManualTestWindow(0).ShowDialog());
                result = TestAndExerciseWebBrower.IsWebClosed;
                Close();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Error").Error(ex.Message, ex);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
