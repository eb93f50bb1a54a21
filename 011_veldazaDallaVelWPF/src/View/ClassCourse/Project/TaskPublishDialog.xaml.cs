/*
 * Asks the user to confirm publishing a task and lets them adjust its time limit. The constructor
 * fills the title and description for the given TaskType and preloads the limit in seconds. The
 * confirm button parses the edited limit into TimeLimit and closes with DialogResult true. The
 * close button closes with false.
 */
using veldaza.UILibrary.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// TaskPublishDialog.xaml 的交互逻辑
    /// </summary>
    public partial class TaskPublishDialog : CustomerWindow
    {
        #region 属性
        /// <summary>
        /// 任务类型
        /// </summary>
        private int taskType { get; set; }

        /// <summary>
        /// 教学活动的时间限制
        /// </summary>
        public int TimeLimit { get; set; }
        #endregion

        #region 构造函数
        public TaskPublishDialog(int _taskType, string _taskName, int second)
        {
            taskType = _taskType;
            InitializeComponent();
            // The time box is always made visible and preloaded with the incoming seconds. For
            // example, 600 shows "600" and gives TimeLimit 600 if left unchanged.
            comTimeLimit.Visibility = Visibility.Visible;
            comTimeLimit.Text = second.ToString();
            switch (taskType)
            {
                case (int)TaskType.练习:
                    this.Title = "发布练习";
                    txtContent.Text = "将发布练习\"" + _taskName + "\"，学生答题不限时,能重复答题,提交答案后即可查看成绩！";
                    break;
                case (int)TaskType.小组测评:
                    this.Title = "发布小组测评";
                    txtContent.Text = "将发布小组测试\"" + _taskName + "\"";
                    break;
                case (int)TaskType.课堂互动:
                    this.Title = "发布课堂互动";
                    txtHideAnswer.Visibility = Visibility.Visible;
                    txtContent.Text = "将发布课堂互动\"" + _taskName + "\"，匿名答题且不限时,能重复答题,提交答案后即可查看成绩！";
                    break;
                // Only the test type swaps gridExercise for gridTest. The other types keep the
                // exercise layout from the XAML.
                case (int)TaskType.测试:
                    this.Title = "发布测试";
                    gridTest.Visibility = Visibility.Visible;
                    gridExercise.Visibility = Visibility.Hidden;
                    txtContent.Text = "将发布测试\"" + _taskName + "\",学生限时答题,且不能重复答题,测试结束后可查看成绩！";
                    break;
            }
        }
        #endregion

        #region 重写窗体的关闭方法
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
        #endregion

        #region 按钮的点击事件
        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            // TimeLimit is assigned only on confirm, so it keeps its default of 0 when the window
            // is closed another way.
            TimeLimit = Convert.ToInt32(comTimeLimit.Text);
            this.DialogResult = true;
            this.Close();
        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        #endregion
    }
}
