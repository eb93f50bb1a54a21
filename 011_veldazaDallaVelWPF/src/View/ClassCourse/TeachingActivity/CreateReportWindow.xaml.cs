/*
 * Collects a title, an optional time limit and an anonymity choice for a course activity, then
 * builds a web API URL from them and shows it in a browser dialog. Constructing with a course id
 * and an activity id selects edit mode. In that mode the Loaded handler fills the form from the
 * service and stores the activity's foreign id, which the submit handler needs for the edit URL.
 * The checkbox handlers keep the time-limit and anonymity controls consistent, and the caller
 * reads result after the window closes.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.Communication.Services;
using veldaza.UILibrary.Controls;
using log4net;
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// CreateReportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateReportWindow : CustomerWindow
    {
        /// <summary>
        /// 课程编号，必要参数
        /// </summary>
        private int courseId;
        /// <summary>
        /// 活动编号，编辑参数
        /// </summary>
        private int id;

        /// <summary>
        /// 活动外键编号
        /// </summary>
        private int activityForeignId;
        /// <summary>
        /// Service used only in edit mode, to read the existing activity's settings.
        /// </summary>
        MyCourseGroupActivityV3Services myCourseGroupActivityV3Services = new MyCourseGroupActivityV3Services();
      
        
        /// <summary>
        /// Set to true only when the browser dialog reports it was closed, so the caller can tell
        /// whether to refresh.
        /// </summary>
        public bool result = false;
        /// <summary>
        /// This constructor does not subscribe to Loaded, so the form is never prefilled and
        /// courseId stays 0.
        /// </summary>
        public CreateReportWindow()
        {
            InitializeComponent();


        }
        /// <summary>
        /// An id of 0 means create; any other value means edit the activity with that id.
        /// </summary>
        public CreateReportWindow(int courseId,int id =0)
        {
            InitializeComponent();
            this.courseId = courseId;
            this.id = id;

            this.Loaded += CreateReportWindow_Loaded;

        }
        /// <summary>
        /// 初始化
        /// </summary>
        void CreateReportWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Title = "创建投票问卷";
            // The exercise's Id, not this.id, is kept in activityForeignId because the edit URL
            // addresses the exercise record.
            if (this.id != 0)
            {
                this.Title = "编辑投票问卷";

                try
                {
                    CubeExerciseInfo cubeExercise = myCourseGroupActivityV3Services.GetActivitysCubeExercise(this.id, ActivityTypeEnum.exec);
                    this.activityForeignId = cubeExercise.Id;
                    this.txtTitle.Text = cubeExercise.Name;

                    // A missing or zero TimeLimit both mean no limit, so the box is unchecked and
                    // the count shows 0.
                    if ((!cubeExercise?.TimeLimit.HasValue ?? true) || cubeExercise?.TimeLimit == 0)
                    {
                        this.nbUpdown.Text = "0";
                        this.cbTime.IsChecked = false;
                    }
                    else
                    {
                        this.nbUpdown.Text = (cubeExercise?.TimeLimit.ToString() ?? "0");
                        this.cbTime.IsChecked = true;
                        // Called directly so the number box and hint text switch state even if the
                        // Checked event has not fired yet.
                        this.cbTime_Checked(this.cbTime, null);
                    }

                    // When IsValidate is false the activity is shown as anonymous, and the
                    // anonymous handler then also clears and disables the time limit.
                    if (!cubeExercise.IsValidate)
                    {
                        this.cbAnonymous.IsChecked = true;
                        cbAnonymous_Checked(this.cbAnonymous, null);
                    }

                }catch (Exception ex)
                {
                    Globals.ShowToolTip(ex.ToString());

                }
            }
            else
            {
                // Default title made from the current time down to tenths of a second, so repeated
                // creations get distinct names.
                this.txtTitle.Text = "问卷" + DateTime.Now.ToString("yyyyMMdd-HHmmssf");
            }
        }


        private void CustomerButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {


            try
            {
                //投票
                string title = this.txtTitle.Text.Trim();
                if (string.IsNullOrWhiteSpace(title))
                {
                    Globals.ShowToolTip("请输入标题");  return;
                }
                int timelimit = 0;
                // The limit is validated only when the box is checked; otherwise 0 is sent. For
                // example, "3" is refused as under 5, "120" as over 99, and "30" passes.
                if (this.cbTime.IsChecked ?? false)
                {
                    if (!int.TryParse(this.nbUpdown.Text, out timelimit))
                    {
                        Globals.ShowToolTip("请输入数字");return;
                    }
                    if((this.cbTime.IsChecked??false) &&timelimit < 5){
                        CustomerMssageBox.Info("设定时间不能小于5分钟");
                        return;
                    }

                    if (timelimit > 99)
                    {
                        CustomerMssageBox.Info("设定时间不能超过99分钟");
                        return;
                    }
                }
                string url = string.Empty;
                // Base address read from the app settings key WebApiAddress2.
                string WebApiAddress = System.Configuration.ConfigurationManager.AppSettings["WebApiAddress2"];
                int anony = 0;
                if (this.cbAnonymous.IsChecked ?? false)
                {
                    anony= 1;
                }

                // Create uses the import endpoint; edit uses the Edit endpoint with execid set to
                // the foreign id loaded earlier.
                if (id == 0)
                {
                    // The title is escaped because it is user text placed in a query string.
                    url = string.Format("{0}/openexercise/import?tasktype=4&courseid={1}&title={2}"+
                                           "&timelimit={3}&anony={4}"+
                                            "&viewanswer=0&allowredo=0&client=1&userid={5}",
                                                        WebApiAddress, courseId, Uri.EscapeDataString(title), timelimit, anony, Globals.LoginUserInfo.UserId);

                }
                else
                {
                    url = string.Format("{0}/openexercise/Edit?execid={1}&tasktype=4&courseid={2}&title={3}" +
                                            "&timelimit={4}&anony={5}" +
                                             "&viewanswer=0&allowredo=0&client=1&userid={6}",
                                WebApiAddress, activityForeignId, courseId, Uri.EscapeDataString(title), timelimit, anony, Globals.LoginUserInfo.UserId);
                }

                

                // The window closes after the dialog returns, whatever the result.
                TestAndExerciseWebBrower.ShowWebBrowerDialog(url, title);
                if(TestAndExerciseWebBrower.IsWebClosed)
                {
                    result = true;
                }

                this.Close();
            }
            catch (Exception ex)
            {
                Globals.ShowToolTip(ex.ToString());
                // The full exception is shown to the user and the message and exception are logged
                // under the Error logger.
                ILog logError = LogManager.GetLogger("Error"); logError.Error(ex.Message, ex);
            }

        }

        private void btCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
           
            this.Close();
        }

        /// <summary>
        /// 选中限时选项
        /// </summary>
        private void cbTime_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
             // The same handler serves both checking and unchecking, since it reads IsChecked
             // instead of the event arguments.
             if (this.cbTime.IsChecked ?? false)
            {
                this.nbUpdown.IsEnabled = true;
                this.tbTool_1.Visibility = System.Windows.Visibility.Hidden;
                this.tbTool_1_1.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.nbUpdown.IsEnabled = false;
                this.tbTool_1.Visibility = System.Windows.Visibility.Visible;
                this.tbTool_1_1.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Anonymous mode forces the time limit off and disables its checkbox, so an anonymous
        /// submission always sends timelimit 0.
        /// </summary>
        private void cbAnonymous_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.cbAnonymous.IsChecked ?? false)
            {
                this.tbToolAnonymous.Text = "当前设定：无须注册云立方账号即可投票，支持云立方e课堂APP及微信等第三方应用扫描二维码投票";
                this.cbTime.IsEnabled = false;
                this.cbTime.IsChecked = false;
                // Called by hand because setting IsChecked in code may not run the handler the way
                // the XAML wires it.
                cbTime_Checked(null, null);

            }
            else
            {
                this.tbToolAnonymous.Text = "当前设定：必须登陆云立方账号后投票。支持云立方e课堂APP扫描二维码投票";
                this.cbTime.IsEnabled = true;
            }
        }

        private void nbUpdown_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Filters typed characters only. Digits, dots and minus signs are allowed through, so
            // "5.5" can be typed, but int.TryParse then rejects it when the form is submitted.
            Regex re = new Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
