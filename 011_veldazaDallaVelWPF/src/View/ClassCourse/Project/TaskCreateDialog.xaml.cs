/*
 * Collects the settings for a new or existing test, exercise or classroom-interaction task and
 * hands them to one of three editors: a web page opened through TestAndExerciseWebBrower, a
 * question-bank picker, or the automatic paper builder AotoTestWindow. A taskID of 0 means create
 * mode; any other value means edit mode. The constructors store the ids, and the Loaded handler
 * then fills in the per-type labels and the anony, viewanswer and allowredo flags. Each button
 * handler reads the title, time limit and flags at click time and puts them into a URL or an input
 * object. When the chosen editor reports success, this dialog's DialogResult is set to true.
 */
using veldaza.Communication;
using veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.AutoTest;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.View.QuestionBank;
using veldaza.UILibrary.Controls;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// 创建测试窗体.xaml 的交互逻辑
    /// </summary>
    public partial class TaskCreateDialog : CustomerWindow
    {
        /// <summary>
        /// 任务类型
        /// </summary>
        private int taskType { get; set; }
        /// <summary>
        /// Set only by the constructors. The two-id constructor leaves taskID at 0, so the dialog
        /// runs in create mode.
        /// </summary>
        private int courseID { get; set; }
        private int directoryID { get; set; }
        private int taskID { get; set; }
        private int taskTime { get; set; }
        /// <summary>
        /// Set in the Loaded handler; 1 means anonymous answering is allowed, which is the case
        /// only for TaskType.课堂互动.
        /// </summary>
        private int anony { get; set; }
        private int viewanswer { get; set; }//0:提交后，1:结束后
        /// <summary>
        /// Set in the Loaded handler; 1 allows redo for 练习 and 课堂互动, and 0 blocks it for 测试.
        /// </summary>
        private int allowredo { get; set; }
        /// <summary>
        /// Stays 0 until the radioDisOrder_Checked handler sets it. It is sent as isDisorder in the
        /// URLs and as IsDisorder in the auto-test input.
        /// </summary>
        private int disorder { get; set; }//是否乱序
        public TaskCreateDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded is used because the switch there needs taskType, and it may call Close, which is
        /// not possible during construction.
        /// </summary>
        public TaskCreateDialog(int _taskType, int _courseID, int _directoryID)
        {
            taskType = _taskType;
            courseID = _courseID;
            directoryID = _directoryID;
            InitializeComponent();
            this.Loaded += TaskCreateDialogWindow_Loaded;
        }
        /// <summary>
        /// Chaining to the three-argument constructor runs InitializeComponent first, so cmbTime,
        /// txtTitle and radioDisOrder exist before they are filled. Because taskID is non-zero, the
        /// Loaded handler later keeps the title passed in here.
        /// </summary>
        public TaskCreateDialog(int _taskType, int _courseID, int _directoryID, int _taskID, int _taskTime, string _title, int _disOrder) : this(_taskType, _courseID, _directoryID)
        {
            taskID = _taskID;
            taskTime = _taskTime;
            cmbTime.Text = taskTime.ToString();
            txtTitle.Text = _title;
            radioDisOrder.IsChecked = _disOrder == 0 ? false : true;
        }

        /// <summary>
        /// 窗口加载时，动态修改窗口样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaskCreateDialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // In create mode the import choices (auto test and question bank) are shown, the Next
            // button becomes local import, and Complete is hidden. In edit mode the layout from
            // the XAML is kept.
            if (taskID == 0)
            {
                btnAutoTest.Visibility = Visibility.Visible;
                btnQuestionBank.Visibility = Visibility.Visible;
                btnNext.Content = "本地导入";
                btnComplete.Visibility = Visibility.Hidden;
            }
            switch (taskType)
            {
                #region 创建测试
                case (int)TaskType.测试:
                    this.Title = taskID == 0 ? "创建测试" : "编辑测试";
                    tb_title_s.Text = "限时测试，检测学习效果";
                    tb_title_s.Padding = new Thickness(100, 5, 0, 0);
                    if (taskID == 0)
                    {
                        // The format gives 8 date digits, a dash, then hour, minute, second and
                        // tenths, for example "测试" followed by a 16-character stamp. This makes
                        // default titles distinct even for creates made less than a second apart.
                        txtTitle.Text = "测试" + DateTime.Now.ToString("yyyyMMdd-HHmmssf");
                    }
                    this.spanelTime.Visibility = Visibility.Visible;
                    txtNoTime.Visibility = Visibility.Hidden;
                    this.txtSeeAnswer.Text = "测试结束后";
                    this.txtredo.Text = "不允许重做";
                    this.txtHideAnswer.Text = "不允许匿名答题";
                    this.anony = 0;
                    this.viewanswer = 1;
                    this.allowredo = 0;
                    break;
                #endregion
                #region 创建练习
                case (int)TaskType.练习:
                    this.Title = taskID == 0 ? "创建练习" : "编辑练习";
                    tb_title_s.Text = "重复练习，完善细节，提高质量";
                    tb_title_s.Padding = new Thickness(100, 5, 0, 0);
                    if (taskID == 0)
                    {
                        this.txtTitle.Text = "练习" + DateTime.Now.ToString("yyyyMMdd-HHmmssf");
                    }
                    this.txtSeeAnswer.Text = "提交答案后";
                    this.txtredo.Text = "允许重做";
                    this.txtHideAnswer.Text = "不允许匿名答题";
                    this.spanelTime.Visibility = Visibility.Hidden;
                    this.anony = 0;
                    this.viewanswer = 0;
                    this.allowredo = 1;
                    break;
                #endregion
                #region 创建课堂互动
                case (int)TaskType.课堂互动:
                    this.Title = taskID == 0 ? "创建课堂互动" : "编辑课堂互动";
                    tb_title_s.Text = "匿名互动，及时呈现教学成果";
                    tb_title_s.Padding = new Thickness(135, 5, 0, 0);
                    this.txtSeeAnswer.Text = "提交答案后";
                    this.txtredo.Text = "允许重做";
                    this.txtHideAnswer.Text = "允许匿名答题";
                    this.spanelTime.Visibility = Visibility.Hidden;
                    if (taskID == 0)
                    {
                        this.txtTitle.Text = "课堂互动" + DateTime.Now.ToString("yyyyMMdd-HHmmssf");
                    }
                    this.anony = 1;
                    this.viewanswer = 0;
                    this.allowredo = 1;
                    break;
                #endregion
                // Any taskType outside the three handled values shows a message and closes the
                // window before the user can act on it.
                default:
                    MessageBox.Show("没有指定创建的测评类型，或者错误的类型。");
                    this.Close();
                    break;
            }
        }
        /// <summary>
        /// 进入下一步后，添加或编辑试题
        /// </summary>
        private void btn_Next_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string name = txtTitle.Text.Trim();
                // A time limit is parsed only for TaskType.测试. Every other type sends 0. A
                // non-numeric entry throws here and is handled by the catch below.
                int timeLimit = Convert.ToInt32(taskType == (int)TaskType.测试 ? cmbTime.Text : "0");
                string url = "";
                // The create URL leaves out dirId and the edit URL includes it. Both add
                // quesbank=0. The title is escaped so spaces, ampersands and Chinese characters
                // survive in the query string.
                if (taskID == 0)
                {
                    url = string.Format("{0}/openexercise/Edit?execid={1}&tasktype={2}&courseid={3}&&title={4}&timelimit={5}&anony={6}&viewanswer={7}&allowredo={8}&isDisorder={9}&client=1&userid={10}&quesbank=0",
                       TerminalPool.WebApiAddress2, taskID, taskType, courseID, Uri.EscapeDataString(name), timeLimit, anony, viewanswer, allowredo, disorder, Globals.LoginUserInfo.UserId);
                }
                else
                {
                    url = string.Format("{0}/openexercise/Edit?execid={1}&tasktype={2}&courseid={3}&dirId={4}&title={5}&timelimit={6}&anony={7}&viewanswer={8}&allowredo={9}&isDisorder={10}&client=1&userid={11}&quesbank=0",
                        TerminalPool.WebApiAddress2, taskID, taskType, courseID, directoryID, Uri.EscapeDataString(name), timeLimit, anony, viewanswer, allowredo, disorder, Globals.LoginUserInfo.UserId);
                }
                // The first callback lets the web page open a ChoiceQuestionWindow with no result
                // handler, and the second callback does nothing. The call blocks until the browser
                // dialog returns, so IsWebClosed is read afterwards.
                TestAndExerciseWebBrower.ShowWebBrowerDialog(url, taskID == 0 ? "创建测试练习" : "编辑测试练习", () =>
                 {
                     ChoiceQuestionWindow ChoiceQuestion = new ChoiceQuestionWindow(null);
                     ChoiceQuestion.ShowDialog();
                 }, () =>
                 {
                 });
                if (TestAndExerciseWebBrower.IsWebClosed)
                {
                    // Setting DialogResult closes this window when it was opened with ShowDialog,
                    // and the caller sees true.
                    this.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                // Under a Chinese UI culture, a FormatException from Convert.ToInt32 on the time
                // text has a message containing this phrase, so only that case shows the time
                // tooltip. Every exception is logged to the "Error" logger either way.
                if(ex.Message.Contains("格式不正确")) { 
                    Globals.ShowToolTip("请输入正确的时间");
                }
                  var _log = LogManager.GetLogger("Error");
                  _log.Error(ex.Message, ex);
            }
        }
        #region 老师从自己的题库选好试题导入
        /// <summary>
        /// 从题库导入
        /// </summary>
        private void btnQuestionBank_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string name = txtTitle.Text.Trim();
                int timeLimit = Convert.ToInt32(taskType == (int)TaskType.测试 ? cmbTime.Text : "0");
                string url = "";
                // Unlike the Next URL, this one always carries dirId and has no quesbank
                // parameter.
                url = string.Format("{0}/openexercise/Edit?execid={1}&tasktype={2}&courseid={3}&dirId={4}&title={5}&timelimit={6}&anony={7}&viewanswer={8}&allowredo={9}&isDisorder={10}&client=1&userid={11}",
                TerminalPool.WebApiAddress2, taskID, taskType, courseID, directoryID, Uri.EscapeDataString(name), timeLimit, anony, viewanswer, allowredo, disorder, Globals.LoginUserInfo.UserId);

                // The callback receives the chosen questions as json and opens the web editor with
                // them as an extra argument. The browser dialog therefore opens from inside the
                // picker, before ChoiceQuestion.ShowDialog returns.
                ChoiceQuestionWindow ChoiceQuestion = new ChoiceQuestionWindow((json) =>
                {
                    TestAndExerciseWebBrower.ShowWebBrowerDialog(url, name, () =>
                    {
                        ChoiceQuestionWindow ChoiceQuestion2 = new ChoiceQuestionWindow(null);
                        ChoiceQuestion2.ShowDialog();
                    }, () =>
                    {
                    }, json);
                });
                ChoiceQuestion.ShowDialog();
                // If the picker closes without invoking the callback, IsWebClosed is whatever
                // value TestAndExerciseWebBrower currently holds.
                if (TestAndExerciseWebBrower.IsWebClosed)
                {
                    this.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("格式不正确"))
                {
                    Globals.ShowToolTip("请输入正确的时间");
                }
                var _log = LogManager.GetLogger("Error");
                _log.Error(ex.Message, ex);
            }
        }
        #endregion

        #region 自动组卷
        private void btnAutoTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string name = txtTitle.Text.Trim();
                int timeLimit = Convert.ToInt32(taskType == (int)TaskType.测试 ? cmbTime.Text : "0");
                // Carries the same fields that go into the URL query, plus DirId, so the
                // auto-built paper gets the same settings as a manual one.
                SubmitAutoQuestionBankInput input = new SubmitAutoQuestionBankInput()
                {
                    AllowRedo = allowredo,
                    Anony = anony,
                    ViewAnswer = viewanswer,
                    TaskType = taskType,
                    QuestionTitle = name,
                    TimeLimit = timeLimit,
                    IsDisorder = disorder,
                    CourseId = courseID,
                    DirId = directoryID
                };
                AotoTestWindow autoTest = new AotoTestWindow(input);
                autoTest.ShowDialog();
                // Only an explicit true from the auto-test window closes this dialog as
                // successful. Cancelling leaves it open for another choice.
                if (autoTest.DialogResult == true)
                {
                    this.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("格式不正确"))
                {
                    Globals.ShowToolTip("请输入正确的时间");
                }
                var _log = LogManager.GetLogger("Error");
                _log.Error(ex.Message, ex);
            }
        }
        #endregion

        #region 完成按钮
        private void btnComplete_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region 复选框  是否乱序
        private void radioDisOrder_Checked(object sender, RoutedEventArgs e)
        {
            if (radioDisOrder.IsChecked == true)
            {
                disorder = 1;
            }
            else
            {
                disorder = 0;
            }
        }
        #endregion
    }
}
