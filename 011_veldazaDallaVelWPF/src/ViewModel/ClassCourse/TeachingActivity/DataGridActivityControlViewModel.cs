/*
 * Wraps one teaching-activity record as a row view model for an activity grid. The constructor
 * copies display fields from the record and picks a per-type icon. Lazily created commands then
 * open edit, score, preview, QR-code, copy and export windows, or call the activity web service to
 * delete, publish or stop the activity. Each command branches on the record's Type, and double
 * click also branches on Status, to choose the window or URL. Results reach the owning list only
 * through the four events onEdit, onDelete, onPublish and onRefreshList. Commands read the
 * webModel field when they run, so it must be set before any of them executes.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ExportWord;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity.TrainingTask;
using veldaza.Communication;
using veldaza.Communication.Services;
using veldaza.UILibrary.Controls;
using veldaza.UILibrary.Model;
using log4net;
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity
{
    /// <summary>
    /// 教学活动-活动管理
    /// </summary>
    public class DataGridActivityControlViewModel : BaseViewModel
    {
        /// <summary>
        /// Source record kept after construction. Most commands read Id, ActivityForeignId, Type,
        /// Status, CourseId and Name from here at execution time, not from the copied properties,
        /// so editing those properties does not change what is sent to the service.
        /// </summary>
        public EducationActivityModel webModel;

        /// <summary>
        /// Fallback icon. It stays in place when the per-type image load in the constructor throws,
        /// and when the parameterless constructor is used.
        /// </summary>
        private BitmapImage imageBit = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/Exercises.png"));

        /// <summary>类型</summary>
        public int Type { get; set; } = 1;

        /// <summary>ID</summary>
        public int Id { get; set; }

        /// <summary>教学活动</summary>
        public string Name { get; set; }

        /// <summary>创建时间</summary>
        public DateTime CreateDate { get; set; }

        /// <summary>本轮教学活动名称</summary>
        public string ActivityName { get; set; }

        /// <summary>提交/组</summary>
        public string SubmitAll { get; set; }

        /// <summary>状态</summary>
        public string Status { get; set; }

        /// <summary>活动时间</summary>
        public DateTime ActivityTime { get; set; }

        /// <summary>图标</summary>
        public BitmapImage ImageBit
        {
            get { return imageBit; }
            set
            {
                imageBit = value;
                // Only ImageBit raises change notification. The other properties are plain
                // auto-properties, so a bound view will not refresh if they are changed after
                // binding.
                NotifyPropertyChanged("ImageBit");
            }
        }

        /// <summary>
        /// Copies values once. Status and ActivityName hold the enum member names as text, and Type
        /// holds the enum's integer value.
        /// </summary>
        public DataGridActivityControlViewModel(EducationActivityModel webModel)
        {
            this.Name = webModel.Name;
            this.CreateDate = webModel.CreateTime;
            this.Status = webModel.Status.ToString();
            this.Id = webModel.Id;
            this.ActivityName = webModel.Type.ToString();
            this.Type = (int)webModel.Type;
            this.ActivityTime = webModel.ActivityTime;
            // Sign rows show attendance, for example SubmitNumber 30 and UnSubmitNumber 2 give
            // "30人签到/ 2人缺勤". Every other type shows submissions over group total, for example 5
            // and 8 give "5 / 8".
            if (webModel.Type == ActivityTypeEnum.Sign)
            {
                this.SubmitAll = string.Format("{0}人签到/ {1}人缺勤", webModel.SubmitNumber, webModel.UnSubmitNumber);
            }
            else
            {
                this.SubmitAll = string.Format("{0} / {1}", webModel.SubmitNumber, webModel.CubeGroups_TotalNumber);
            }

            // The icon path comes from the enum name, so Type Vote loads
            // Resources/TeachingActivity/Vote.png. If the load throws, the setter is never reached
            // and the error is logged under the "Error" logger.
            try
            {
                ImageBit = new BitmapImage(new Uri(string.Format("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/TeachingActivity/{0}.png", webModel.Type.ToString())));
            }
            catch (Exception e)
            {
                ILog LogError = LogManager.GetLogger("Error");
                LogError.Error(e.Message, e);
            }
            // Assigned last. Every command dereferences this field.
            this.webModel = webModel;
        }

        /// <summary>
        /// Leaves webModel null and Type at its default of 1. Any command run on such an instance
        /// needs webModel assigned first.
        /// </summary>
        public DataGridActivityControlViewModel()
        {
        }

        private RelayCommand twoCode = null;

        /// <summary>
        /// 二维码
        /// </summary>
        public ICommand TwoCode
        {
            get
            {
                // Each command is built on first getter access and cached in its backing field, so
                // repeated bindings share one instance.
                if (twoCode == null)
                {
                    // The scan-code URL is not requested here. The service call is wrapped in a
                    // delegate and handed to WindowTwoCode, which decides when to invoke it, using
                    // the shared service field.
                    twoCode = new RelayCommand((param) =>
                    {
                        Func<string> func = () =>
                        {
                            string TwoCodeUrl = myCourseGroupActivityV3Services.GenerateScanCodeActivity(webModel.Id, (int)webModel.Type);
                            return TwoCodeUrl;
                        };
                        // This default prompt applies to Exercises and to every type not
                        // overridden below, including Sign. Vote, TrainingTask and Homework get
                        // their own text.
                        string Prompt = "（扫描二维码即可参加测试练习）";
                        if (webModel.Type == ActivityTypeEnum.Vote)
                        {
                           Prompt = "（扫描二维码即可参加投票问卷）";
                        }
                        else if(webModel.Type == ActivityTypeEnum.TrainingTask)
                        {
                            Prompt = "（扫描二维码即可参加实训任务）";
                        }
                        else if(webModel.Type==ActivityTypeEnum.Homework)
                        {
                            Prompt = "（扫描二维码即可参加课外作业）";
                        }
                        WindowTwoCode window = new WindowTwoCode(func,Prompt);
                        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        // Owning the dialog by the main window keeps it modal and centered over
                        // the application.
                        window.Owner = Application.Current.MainWindow;
                        window.ShowDialog();
                    });
                }
                return twoCode;
            }
        }

        private RelayCommand delete = null;

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand Delete
        {
            get
            {
                if (delete == null)
                {
                    delete = new RelayCommand((param) =>
                    {
                        // The confirmation outcome is read from custom.Result, not from the
                        // ShowDialog return value.
                        CustomerMssageBox custom = new CustomerMssageBox(MessageEnum.YesNo, "是否删除？");
                        custom.Title = "删除" + Name;
                        bool? dialog = custom.ShowDialog();
                        if (custom.Result)
                        {
                            MyCourseGroupActivityV3Services webService = new MyCourseGroupActivityV3Services();
                            // The arguments are the activity Id, the OS and version globals, a
                            // fixed module label, the name, an empty string and the numeric type
                            // as text. Publish and Stop use the same pattern. onDelete is raised
                            // once the call returns, without inspecting any result.
                            webService.DeleteActivitysCubeExercise(webModel.Id, Globals.OperationSystem, Globals.SoftVersion, "我的课群", webModel.Name.ToString(),"", ((int)webModel.Type).ToString());
                            if (onDelete != null)
                            {
                                onDelete(this, EventArgs.Empty);
                            }
                        }
                    });
                }
                return delete;
            }
        }

        private RelayCommand edit = null;

        /// <summary>
        /// 编辑
        /// </summary>
        public ICommand Edit
        {
            get
            {
                if (edit == null)
                {
                    edit = new RelayCommand((param) =>
                    {
                        // Stays false for types with no branch below, so onEdit is not raised for
                        // them.
                        bool result = false;
                        //实训
                        if (webModel.Type == ActivityTypeEnum.TrainingTask)
                        {
                            EditorTrainingTaskWindow window = new EditorTrainingTaskWindow((int)webModel.ActivityForeignId);
                            window.ShowDialog();
                            // The TrainingTask, Sign and Homework editors report through
                            // DialogResult, while the Exercises and Vote windows expose their own
                            // result field.
                            result = window.DialogResult.Value;
                        }
                        else if (webModel.Type == ActivityTypeEnum.Sign)//签到
                        {
                             UpdateSignRecordWindow  window = new UpdateSignRecordWindow(webModel.CourseId, (int)webModel.ActivityForeignId);
                            window.ShowDialog();
                            result = window.DialogResult.Value;
                        }
                        else if (webModel.Type == ActivityTypeEnum.Exercises)//测验练习
                        {
                            CreateTestAndExerciseWindow window = new CreateTestAndExerciseWindow(webModel.CourseId, (int)webModel.ActivityForeignId, 0);
                            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            window.Owner = Application.Current.MainWindow;
                            window.ShowDialog();
                            result = window.result;
                        }
                        else if (webModel.Type == ActivityTypeEnum.Vote)//投票问卷
                        {
                            // The Vote editor receives the activity Id, whereas the other editors
                            // receive ActivityForeignId.
                            CreateReportWindow window = new CreateReportWindow(webModel.CourseId, webModel.Id);
                            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            window.Owner = Application.Current.MainWindow;
                            window.ShowDialog();
                            result = window.result;
                        }
                        else if (webModel.Type == ActivityTypeEnum.Homework)//作业管理
                        {
                            CreateHomeworkWindow window = new CreateHomeworkWindow(webModel.CourseId,(int)webModel.ActivityForeignId);
                            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            window.Owner = Application.Current.MainWindow;
                            window.ShowDialog();
                            result = window.DialogResult.Value;
                        }
                        if (onEdit != null && result)
                        {
                            onEdit(this, EventArgs.Empty);
                        }
                    });
                }
                return edit;
            }
        }

        private RelayCommand publish = null;

        /// <summary>
        /// 发布
        /// </summary>
        public ICommand Publish
        {
            get
            {
                if (publish == null)
                {
                    publish = new RelayCommand((param) =>
                    {
                        //实训发布时结束时间处理
                        if (webModel.Type == ActivityTypeEnum.TrainingTask)
                        {
                            // Only TrainingTask first shows the end-date window. Its outcome is
                            // not checked, so the publish confirmation always follows it.
                            SettingEndDataWindow settingEnd = new SettingEndDataWindow((int)webModel.ActivityForeignId, null);
                            settingEnd.ShowDialog();
                        }

                        var custom = new CustomerMssageBox(MessageEnum.YesNo, "是否发布？");
                        custom.Title = "发布" + Name;
                        var custom1 = custom.ShowDialog();
                        if (custom.Result)
                        {
                            MyCourseGroupActivityV3Services webService = new MyCourseGroupActivityV3Services();
                            // onPublish is raised after this call returns, only when the user
                            // confirmed.
                            webService.PublishCubeExercise(webModel.Id, Globals.OperationSystem, Globals.SoftVersion, "我的课群", webModel.Name.ToString(),"", ((int)webModel.Type).ToString());
                            if (onPublish != null)
                            {
                                onPublish(this, EventArgs.Empty);
                            }
                        }
                    });
                }
                return publish;
            }
        }

        private RelayCommand stop = null;

        /// <summary>
        /// 结束
        /// </summary>
        public ICommand Stop
        {
            get
            {
                if (stop == null)
                {
                    stop = new RelayCommand((param) =>
                    {
                        // Vote and TrainingTask are stopped after a plain confirmation. Stop
                        // raises onDelete rather than a separate event, so the owning list handles
                        // a stopped row the same way as a deleted one.
                        if (webModel.Type == ActivityTypeEnum.Vote || webModel.Type == ActivityTypeEnum.TrainingTask)
                        {
                            var custom = new CustomerMssageBox(MessageEnum.YesNo, "是否结束？");
                            custom.Title = "结束" + Name;
                            custom.ShowDialog();
                            if (custom.Result)
                            {
                                MyCourseGroupActivityV3Services webService = new MyCourseGroupActivityV3Services();
                                webService.StopCubeExercise(webModel.Id, Globals.OperationSystem, Globals.SoftVersion, "我的课群", webModel.Name.ToString(),"",((int)webModel.Type).ToString());
                                if (onDelete != null)
                                {
                                    onDelete(this, EventArgs.Empty);
                                }
                            }
                        }
                        else
                        {
                            // Every other type first sends the "IsCompleteCognitions" terminal
                            // command with ActivityForeignId, asynchronously. All UI work that
                            // follows is marshalled back through Dispatcher.BeginInvoke.
                            TerminalPool.AsyncRead<ResultResponseModel<bool>>(TerminalPool.CommandList["IsCompleteCognitions"].SetValue(new string[] { webModel.ActivityForeignId.ToString() }),
                            new AsyncCallback(iar =>
                            {
                                ResultResponseModel<bool> responseObject = null;
                                try
                                {
                                    // The originating delegate is recovered from
                                    // AsyncResult.AsyncDelegate so that EndInvoke can return the
                                    // typed response or rethrow a failure. Failures are logged and
                                    // the command ends silently.
                                    System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                                    TerminalPool.OnRead<ResultResponseModel<bool>> ts = (TerminalPool.OnRead<ResultResponseModel<bool>>)result.AsyncDelegate;
                                    responseObject = ts.EndInvoke(iar);
                                }
                                catch (Exception e)
                                {
                                    ILog LogError = LogManager.GetLogger("Error");
                                    LogError.Error(e.Message, e);
                                    return;
                                }
                                // A null response or Success false ends the command with no
                                // message to the user.
                                if (responseObject != null && responseObject.Success == true)
                                {
                                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                    {
                                        // When Result is true the user must confirm before the
                                        // stop. When it is false the activity is stopped without
                                        // asking. Both paths raise onDelete afterwards.
                                        if (responseObject.Result)
                                        {
                                            CustomerMssageBox custom = new CustomerMssageBox(MessageEnum.YesNo, "是否结束？");
                                            custom.Title = "结束" + Name;
                                            custom.ShowDialog();
                                            if (custom.Result)
                                            {
                                                MyCourseGroupActivityV3Services webService = new MyCourseGroupActivityV3Services();
                                                webService.StopCubeExercise(webModel.Id, Globals.OperationSystem, Globals.SoftVersion, "我的课群", webModel.Name.ToString(),"", ((int)webModel.Type).ToString());
                                                if (onDelete != null)
                                                {
                                                    onDelete(this, EventArgs.Empty);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            MyCourseGroupActivityV3Services webService = new MyCourseGroupActivityV3Services();
                                            webService.StopCubeExercise(webModel.Id, Globals.OperationSystem, Globals.SoftVersion, "我的课群", webModel.Name.ToString(),"", ((int)webModel.Type).ToString());
                                            if (onDelete != null)
                                            {
                                                onDelete(this, EventArgs.Empty);
                                            }
                                        }

                                    }));
                                }
                            }));
                        }
                    });
                }
                return stop;
            }
        }

        private RelayCommand preview = null;

        /// <summary>
        /// 预览
        /// </summary>
        public ICommand Preview
        {
            get
            {
                if (preview == null)
                {
                    preview = new RelayCommand((param) =>
                    {
                        // Only Exercises and Vote are handled. Any other type makes Preview do
                        // nothing.
                        switch (webModel.Type)
                        {
                            # region 测验，练习成绩预览
                            case ActivityTypeEnum.Exercises:
                                // These locals are declared at switch scope, which is why the Vote
                                // case can assign them without redeclaring.
                                string webApiAddress = string.Empty;
                                string url = string.Empty;
                                // When IsValidate is set, the shared ExerciseScoreRecordViewModel
                                // singleton is loaded before the score control opens. When it is
                                // not set, a web report is shown instead.
                                if (webModel.IsValidate)
                                {
                                    //获取导出成绩数据
                                    ExerciseScoreRecordViewModel.Instance.GetScoreSection((int)webModel.ActivityForeignId, 4, webModel.DiffType);
                                    ExerciseScoreRecordControl scoreRecordWindow = new ExerciseScoreRecordControl();
                                    scoreRecordWindow.ShowDialog();
                                }
                                else
                                {
                                    webApiAddress = ConfigurationManager.AppSettings["WebApiAddress2"];
                                    // DiffType 0 selects the exercisereport route and any other
                                    // value selects Report. For example, base A with id 12 and
                                    // DiffType 0 gives
                                    // A/exercisereport/CourseGroupScoreReport?id=12.
                                    if (webModel.DiffType == 0)
                                    {
                                        url = string.Format("{0}/exercisereport/CourseGroupScoreReport?id={1}", webApiAddress, webModel.ActivityForeignId);
                                    }
                                    else
                                    {
                                        url = string.Format("{0}/Report/CourseGroupScoreReport?id={1}", webApiAddress, webModel.ActivityForeignId);
                                    }
                                    TestAndExerciseWebBrower.ShowWebBrowerDialog(url, webModel.Name);
                                }
                                break;
                            #endregion
                            #region 投票成绩预览
                            case ActivityTypeEnum.Vote:
                                webApiAddress = ConfigurationManager.AppSettings["WebApiAddress2"];
                                if (webModel.DiffType == 0)
                                {
                                    url = string.Format("{0}/exercisereport/Questionnaire?id={1}", webApiAddress, webModel.ActivityForeignId);
                                }
                                else
                                {
                                    // For a non-zero DiffType the questionnaire id is appended as
                                    // a path segment rather than as a query parameter.
                                    url = string.Format("{0}//Report/Questionnaire/{1}", webApiAddress, webModel.ActivityForeignId);
                                }
                                TestAndExerciseWebBrower.ShowWebBrowerDialog(url, webModel.Name);
                                break;
                                #endregion
                        }
                    });
                }
                return preview;
            }
        }

        private RelayCommand detail = null;

        /// <summary>
        /// 预览
        /// </summary>
        public ICommand Detail
        {
            get
            {
                if (detail == null)
                {
                    detail = new RelayCommand((param) =>
                    {
                        // Uses the activity Id property rather than ActivityForeignId, takes its
                        // base address from TerminalPool.WebApiAddress2 rather than app settings,
                        // and formats Type by its enum name, for example type=Vote.
                        string url = string.Format("{0}/CubeExercise/ExerciseActivityPreview?id={1}&type={2}&isapp=false", TerminalPool.WebApiAddress2, Id.ToString(), webModel.Type);
                        TestAndExerciseWebBrower.ShowWebBrowerDialog(url, webModel.Name + "预览");
                        if (TestAndExerciseWebBrower.IsWebClosed)
                        {

                        }
                    });
                }
                return detail;
            }
        }

        private RelayCommand openMenu = null;


        /// <summary>
        /// 菜单
        /// </summary>
        public ICommand OpenMenu
        {
            get
            {
                if (openMenu == null)
                {
                    openMenu = new RelayCommand((param) =>
                    {
                        // The parameter is expected to be the toggle button. Setting the menu's
                        // DataContext to this row lets its items bind to these commands before it
                        // opens.
                        var togglebtn = param as ToggleButton;
                        togglebtn.ContextMenu.DataContext = this;
                        togglebtn.ContextMenu.IsOpen = true;
                    });
                }
                return openMenu;
            }
        }

        private RelayCommand refreshList = null;

        /// <summary>
        /// 刷新列表
        /// </summary>
        public ICommand RefreshList
        {
            get
            {
                if (refreshList == null)
                {
                    refreshList = new RelayCommand((param) =>
                    {
                        // Only forwards the request. Reloading is left to the subscriber.
                        if (onRefreshList != null)
                        {
                            onRefreshList(this, EventArgs.Empty);
                        }
                    });
                }
                return refreshList;
            }

        }

        private RelayCommand _doubleClickCommand = null;
        /// <summary>
        /// 双击控件跳转到对应页
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get
            {
                if (_doubleClickCommand == null)
                {
                    _doubleClickCommand = new RelayCommand((param) =>
                    {
                        // The parameter wraps the raw event args. Only a MouseButtonEventArgs with
                        // ClickCount 2 acts, so single clicks and other events are ignored.
                        ExCommandParameter ex = (ExCommandParameter)param;
                        var e = ex.EventArgs as MouseButtonEventArgs;
                        if (e != null && e.ClickCount == 2)
                        {
                            bool result = false;
                            // For training tasks the window depends on Status. NotStart opens the
                            // editor, while Executing and End open the score window and leave
                            // result false.
                            if (webModel.Type == ActivityTypeEnum.TrainingTask)
                            {
                                if (webModel.Status == ActivityStatusEnum.NotStart)
                                {
                                    EditorTrainingTaskWindow window = new EditorTrainingTaskWindow((int)webModel.ActivityForeignId);
                                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    window.Owner = Application.Current.MainWindow;
                                    window.ShowDialog();
                                    result = window.DialogResult.Value;
                                }
                                else if (webModel.Status == ActivityStatusEnum.Executing)
                                {
                                    TrainingScoreWindow window = new TrainingScoreWindow((int)webModel.ActivityForeignId, webModel.Name);
                                    window.ShowDialog();
                                }
                                else if (webModel.Status == ActivityStatusEnum.End)
                                {
                                    TrainingScoreWindow window = new TrainingScoreWindow((int)webModel.ActivityForeignId, webModel.Name);
                                    window.ShowDialog();
                                }
                                //实训任务
                            }
                            else if (webModel.Type == ActivityTypeEnum.Sign)
                            {
                                //签到
                                UpdateSignRecordWindow window = new UpdateSignRecordWindow(webModel.CourseId, (int)webModel.ActivityForeignId);
                                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                window.Owner = Application.Current.MainWindow;
                                window.ShowDialog();
                                // Homework returns early, so the onEdit check below is skipped.
                                result = window.DialogResult.Value;
                            }
                            else if (webModel.Type == ActivityTypeEnum.Homework)
                            {
                                //作业不作任何处理
                                return;
                            }
                            else
                            {
                                //预览
                                string url = string.Format("{0}/CubeExercise/ExerciseActivityPreview?id={1}&type={2}&isapp=false", TerminalPool.WebApiAddress2, Id.ToString(), webModel.Type);
                                // Every remaining type, Exercises and Vote included, opens the
                                // same web preview as Detail.
                                TestAndExerciseWebBrower.ShowWebBrowerDialog(url, webModel.Name + "预览");
                                if (TestAndExerciseWebBrower.IsWebClosed)
                                {

                                }
                            }

                            // onEdit fires only when an editor window, either the training editor
                            // or the sign-record window, reported success.
                            if (onEdit != null && result)
                            {
                                onEdit(this, EventArgs.Empty);
                            }
                        }
                    });
                }
                return _doubleClickCommand;
            }
        }
        /// <summary>
        /// Raised only after an editor reports success, from either Edit or DoubleClickCommand.
        /// </summary>
        public event EventHandler onEdit;

        /// <summary>
        /// Raised by both Delete and Stop.
        /// </summary>
        public event EventHandler onDelete;

        public event EventHandler onPublish;

        public event EventHandler onRefreshList;


        /// <summary>
        /// Field initializers run before either constructor body, so this instance exists even on a
        /// parameterless instance. Only the TwoCode delegate uses it; the other service calls
        /// create their own instance.
        /// </summary>
        MyCourseGroupActivityV3Services myCourseGroupActivityV3Services = new MyCourseGroupActivityV3Services();

        RelayCommand _copyTo = null;
        /// <summary>
        /// 复制到课程
        /// </summary>
        public ICommand CopyTo
        {
            get
            {
                if (_copyTo == null)
                {
                    _copyTo = new RelayCommand((param) =>
                    {
                        // After a successful copy a toast is shown. If the window sets isFresh,
                        // the list is reloaded through the TeachingActivityViewModel singleton's
                        // refresh command, not through onRefreshList.
                        CopyActivityToCourseWindow window = new CopyActivityToCourseWindow((int)webModel.ActivityForeignId);
                        window.ShowDialog();
                        if (window.DialogResult.Value)
                        {
                            Globals.ShowToolTip("复制成功");
                            if (window.isFresh)
                            {
                                TeachingActivityViewModel.Instance.KeyBoardRefreshCommand.Execute(null);
                            }
                        }
                    });
                }
                return _copyTo;
            }
        }

        RelayCommand _trainingResource = null;
        /// <summary>
        /// 实训任务--实训资源
        /// </summary>
        public ICommand TrainingResource
        {
            get
            {
                if (_trainingResource == null)
                {
                    _trainingResource = new RelayCommand((param) =>
                    {
                        // Opens the resource window for the training task identified by
                        // ActivityForeignId. No result is read.
                        TrainingResourceWindow window = new TrainingResourceWindow((int)webModel.ActivityForeignId);
                        window.ShowDialog();
                    });
                }
                return _trainingResource;
            }
        }

        RelayCommand _trainingManage = null;
        /// <summary>
        /// 实训任务--实训管理
        /// </summary>
        public ICommand TrainingManage
        {
            get
            {
                if (_trainingManage == null)
                {
                    _trainingManage = new RelayCommand((param) =>
                    {
                        // This is the same score window that double click opens for running or
                        // ended training tasks.
                        TrainingScoreWindow window = new TrainingScoreWindow((int)webModel.ActivityForeignId, webModel.Name);
                        window.ShowDialog();
                    });
                }
                return _trainingManage;
            }
        }
        RelayCommand _exportWord = null;
        /// <summary>
        /// 导出人员作答word
        /// </summary>
        public ICommand ExportWord
        {
            get
            {
                if (_exportWord == null)
                {
                    _exportWord = new RelayCommand((param) =>
                    {
                        // The last argument is true only for Vote activities.
                        new TeachActivityExercise().ExportWord((int)webModel.ActivityForeignId,false,webModel.Type==ActivityTypeEnum.Vote);
                    });
                }
                return _exportWord;
            }
        }
        RelayCommand _homeworkAppraise = null;
        /// <summary>
        /// 作业批阅
        /// </summary>
        public ICommand HomeworkAppraise
        {
            get
            {
                if (_homeworkAppraise == null)
                {
                    _homeworkAppraise = new RelayCommand((param) =>
                    {
                        // The current Status is passed along with ActivityForeignId. Nothing is
                        // raised when the window closes.
                        HomeworkAppraiseWindow window = new HomeworkAppraiseWindow((int)webModel.ActivityForeignId, webModel.Status);
                        window.ShowDialog();
                    });
                }
                return _homeworkAppraise;
            }
        }
    }
}
