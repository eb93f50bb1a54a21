/*
 * Runs a wizard window that collects a new course group's details, students and optional imported
 * content, creates the course on the server, and then imports that content into it. CurrentStep
 * swaps the step views: 1 is the form, 2 a progress view shown while saving, 3 success and 4
 * error. Moving to step 2 calls CreateCourse, which builds the request, uploads a cover first if
 * one was chosen, and hands off to SaveModel. SaveModel posts the course on a background task and
 * reports through CourseSuccess, which a second background task polls; for a course package that
 * task then imports each project, downloads its task files one at a time through the static
 * DownloadList, and builds each task. The new course is also put at the top of
 * PageMyCourseViewModel's list and selected, which SeeCourseListCommand relies on.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel2;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.Model.WebModel2.MyCourse.Training;
using TaskFileEnum = veldaza.CloudCude.Evaluate.Model.TaskFileEnum;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.Model.CoursePackage.Student;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using veldaza.DallaVel.WPF.View.ClassCourse;
using veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse;
using veldaza.DallaVel.WPF.View.ClassCourse.Student;
using veldaza.Communication;
using veldaza.Transmission;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse
{
    /// <summary>
    /// 新建课群界面的VM类
    /// 章节：课群--新建课群
    /// </summary>
    public class CreateCourseViewModel : BaseViewModel
    {
        /// <summary>
        /// Sets up step 1 with a one-month course starting now, owned by the logged-in user, and
        /// with a student list that holds only the tile used to open the student picker.
        /// </summary>
        public CreateCourseViewModel(Window window)
        {
            // Case 1 of the CurrentStep setter only swaps ShowControl, so it can run before
            // createWindow is assigned; cases 2 to 4 also resize createWindow and need it set.
            CurrentStep = 1;
            createWindow = window;

            // The title set here is the placeholder that ChoiceCoursePackageCommand checks for, so
            // a package name replaces it only while the user has not typed a title.
            myCourseInfo = new MyCourseInfo(new CubeCourseInfo())
            {
                StartDate = DateTime.Now,
                EndDate = DateTime.Now.AddMonths(1),
                GroupCount = 1,
                CreateUserName = Globals.LoginUserInfo.Name,
                IsJoin = true,
                Title = "新建课群"
            };
            SelectStudentList = new ObservableCollection<StudentModel>();
            // The entry with Id -1 is the "choose students" tile bound to ChooseStudentCommand. It
            // always stays first, and the ID list is rebuilt without it whenever students change.
            SelectStudentList.Add(new StudentModel()
            {
                Id = -1,
                SelectStudentCommand = ChooseStudentCommand
            });
        }

        /// <summary>
        /// The wizard for a course built from a cloud course package (its tab's build command): the
        /// package's projects, all of them, are the new course's content, as if chosen in the import
        /// dialog, and its name the course's title.
        /// </summary>
        public CreateCourseViewModel(Window window,int coursePackageID) : this(window)
        {
            // GetDataList is called synchronously, so the window is built only after the package's
            // directory tree has been fetched.
            var package = GetDataList<Model.CloudCoursePackage.GetCourseAllDirectorysOutput>("GetCourseAllDirectorys", new string[] { coursePackageID.ToString() });
            if (package == null)
            {
                // With no package data the wizard opens as a plain new course: no content chosen,
                // IsChoiceCoursePackage false and the placeholder title kept.
                return;
            }
            CurrentImportCourseContent = new ImportCourseContentModel()
            {
                ContentType = CourseContentEnum.CoursePackage,
                CoursePackage = new ImportDirectoryModel { ID = coursePackageID, Name = package.Name },
                ProjectPackageList = package.Children.Where(d => d.ParentId == coursePackageID).Select(d => new ImportDirectoryModel { ID = d.Id, Name = d.Name }).ToList()
            };
            // This mirrors ChoiceCoursePackageCommand: a package with no projects leaves the flag
            // false, so CreateCourse sends no content ids and SaveModel uses the single-step
            // progress path.
            IsChoiceCoursePackage = CurrentImportCourseContent.ProjectPackageList.Count > 0;
            myCourseInfo.Title = package.Name;
        }
        

        #region 绑定属性和条件
        /// <summary>
        /// Server id of the created course, parsed from the AddCourses reply in SaveModel and used
        /// afterwards for each project import and task build.
        /// </summary>
        private int resultCourseID { get; set; } //返回课群Id
        /// <summary>
        /// Shared between the save task and the progress task: SaveModel sets 1 or 2, the progress
        /// methods poll while it is 0, then set it back to 0 on the UI thread.
        /// </summary>
        private int CourseSuccess { get; set; } = 0;//课群创建是否成功 1-成功 2-失败 0-等待结果
        /// <summary>
        /// Backing value for CurrentStep; the setter always stores the new value, even one outside
        /// 1 to 4 that matches no case and leaves ShowControl unchanged.
        /// </summary>
        private int _currentStep = 1;//当前Step
        /// <summary>
        /// 当前Step
        /// </summary>
        public int CurrentStep
        {
            get { return _currentStep; }
            set
            {
                // Each step maps to one of the four views created as fields. Steps 2 to 4 also fix
                // the window height at 500; step 1 keeps whatever height the window had.
                switch (value)
                {
                    case 1:
                        {
                            ShowControl = createCourseOneStep;
                            break;
                        }
                    case 2:
                        {
                            ShowControl = createCourseThreeStep;
                            createWindow.Height = 500;
                            break;
                        }
                    case 3:
                        {
                            ShowControl = createCourseSuccess;
                            createWindow.Height = 500;
                            break;
                        }
                    case 4:
                        {
                            ShowControl = createCourseError;
                            createWindow.Height = 500;
                            break;
                        }
                }
                _currentStep = value;
                NotifyPropertyChanged("CurrentStep");
            }
        }

        #region 课群创建成功后的执行逻辑step3
        string _haveinProjectName = "课程";
        string _projectProgressContent = "";
        /// <summary>
        /// Static, so every instance of this view model shares it. ComputeProgressbar replaces it
        /// with each project's tasks before DownLoadTaskFile reads it.
        /// </summary>
        private static ObservableCollection<ProjectInTaskModel> _projectInTaskList = new ObservableCollection<ProjectInTaskModel>();
        public static ObservableCollection<ProjectInTaskModel> ProjectInTaskList
        {
            get { return _projectInTaskList; }
            set { _projectInTaskList = value; }
        }
        /// <summary>
        /// Static queue of the tasks of the current project that still need downloading.
        /// DownLoadTaskFile clears it for each project, and GetStart and DownModel_PropertyChanged
        /// walk it.
        /// </summary>
        private static ObservableCollection<ProjectInTaskModel> _DownloadList = new ObservableCollection<ProjectInTaskModel>();
        public static ObservableCollection<ProjectInTaskModel> DownloadList
        {
            get { return _DownloadList; }
        }
        #endregion

        /// <summary>
        /// Put in front of the course title in the log arguments sent with the AddCourses request.
        /// </summary>
        string logAction { get; set; } = "";//日志操作名称
        /// <summary>
        /// Ids of the chosen students without the placeholder tile. ChooseStudentCommand and
        /// RemoveStudentCommand rebuild it, and CreateCourse puts it into both SelectUserId and the
        /// single group.
        /// </summary>
        private IList<int> _selectUserIds = new List<int>();//当前选中的课群用户Id列表
        /// <summary>
        /// 当前选中的课群用户Id列表
        /// </summary>
        public IList<int> SelectUserIds
        {
            get { return _selectUserIds; }
            set
            {
                _selectUserIds = value;
                NotifyPropertyChanged("SelectUserIds");
            }
        }
        /// <summary>
        /// Set by the import dialog or the package constructor. CreateCourse reads it only while
        /// IsChoiceCoursePackage is true.
        /// </summary>
        ImportCourseContentModel _currentImportCourseContent; //当前选中的课包
        /// <summary>
        /// 当前选中的课包
        /// </summary>
        public ImportCourseContentModel CurrentImportCourseContent
        {
            get { return _currentImportCourseContent; }
            set
            {
                _currentImportCourseContent = value;
                NotifyPropertyChanged("CurrentImportCourseContent");
            }
        }
        /// <summary>
        /// True only when the chosen content has at least one project; it selects both the request
        /// fields in CreateCourse and the progress path in SaveModel.
        /// </summary>
        bool _isChoiceCoursePackage = false;//是否选中课包
        /// <summary>
        /// 是否选中课包
        /// </summary>
        public bool IsChoiceCoursePackage
        {
            get { return _isChoiceCoursePackage; }
            set 
            {
                _isChoiceCoursePackage = value;
                NotifyPropertyChanged("IsChoiceCoursePackage");
            }
        }
        /// <summary>
        /// Total of the progress bar: 1 on the single-step path, or the number of projects being
        /// imported. It is reset to 0 when the wizard leaves step 2.
        /// </summary>
        int _projectPackageCount = 0;//当前添加课包项目包总数
        /// <summary>
        /// 当前添加课包项目包总数
        /// </summary>
        public int ProjectPackageCount
        {
            get { return _projectPackageCount; }
            set 
            {
                _projectPackageCount = value;
                NotifyPropertyChanged("ProjectPackageCount");
            }
        }
        /// <summary>
        /// Progress-bar position. On the package path it is raised before each project is imported,
        /// so with 3 projects it reads 1, 2, then 3 while the last one is running.
        /// </summary>
        int _completeProjectCount = 0;//当前已完成项目包总数
        /// <summary>
        /// 当前已完成项目包总数
        /// </summary>
        public int CompleteProjectCount
        {
            get { return _completeProjectCount; }
            set 
            {
                _completeProjectCount = value;
                NotifyPropertyChanged("CompleteProjectCount");
            }
        }
        /// <summary>
        /// 当前正在导入的项目包名称
        /// </summary>
        public string HaveinProjectName
        {
            get { return _haveinProjectName; }
            set
            {
                _haveinProjectName = value;
                NotifyPropertyChanged("HaveinProjectName");
            }
        }
        /// <summary>
        /// 当前正在导入的项目包内容
        /// </summary>
        public string ProjectProgressContent
        {
            get { return _projectProgressContent; }
            set 
            {
                _projectProgressContent = value;
                NotifyPropertyChanged("ProjectProgressContent");
            }
        }

        /// <summary>
        /// The built-in default cover. CreateCourse compares the absolute path of this URI against
        /// that of the default to decide whether a cover must be uploaded.
        /// </summary>
        Uri _courseCoverUri = new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/MyCourseContent.png"); //课群封面对象
        /// <summary>
        /// 课群封面对象
        /// </summary>
        public Uri CourseCoverUri
        {
            get { return _courseCoverUri; }
            set
            {
                _courseCoverUri = value;
                NotifyPropertyChanged("CourseCoverUri");
            }
        }
        

        /// <summary>
        /// The step view shown by the window, set only by the CurrentStep setter.
        /// </summary>
        ContentControl _showControl; //当前的controller对象
        public ContentControl ShowControl
        {
            get { return _showControl; }
            set
            {
                _showControl = value;
                NotifyPropertyChanged("ShowControl");
            }
        }

        /// <summary>
        /// The form's data. It is bound to the step-1 view, and IsValidated on it gates
        /// NextCreateCourseCommand.
        /// </summary>
        MyCourseInfo _myCourseInfo;
        /// <summary>
        /// 课群创建信息诶文
        /// </summary>
        public MyCourseInfo myCourseInfo
        {
            get { return _myCourseInfo; }
            set
            {
                _myCourseInfo = value;
                NotifyPropertyChanged("myCourseInfo");
            }
        }
        /// <summary>
        /// 已选择的学生列表
        /// </summary>
        ObservableCollection<StudentModel> _selectStudentList = null;
        public ObservableCollection<StudentModel> SelectStudentList
        {
            get { return _selectStudentList; }
            set
            {
                _selectStudentList = value;
                NotifyPropertyChanged("SelectStudentList");
            }
        }
        /// <summary>
        /// 邀请码列表码
        /// </summary>
        ObservableCollection<int> _InvitedCode = new ObservableCollection<int>();
        public ObservableCollection<int> InvitedCode
        {
            get { return _InvitedCode; }
            set
            {
                _InvitedCode = value;
                NotifyPropertyChanged("InvitedCode");
            }
        }
        #endregion
        /// <summary>
        /// The wizard window itself: resized by CurrentStep and closed by the cancel and see-course
        /// commands.
        /// </summary>
        private Window createWindow { get; set; } = null;
        /// <summary>
        /// Created on the first package choice and then kept, so reopening the dialog shows the
        /// same window and view model as before.
        /// </summary>
        private ImportCourseContentWindow importCourseContentWindow { get; set; } = null;
        #region UI变量
        /// <summary>
        /// One instance of each step view is made per view model and reused, so returning to a step
        /// shows the same control with its earlier state.
        /// </summary>
        CreateCourseOneStep createCourseOneStep = new CreateCourseOneStep();
        CreateCourseThreeStep createCourseThreeStep = new CreateCourseThreeStep();
        CreateCourseSuccess createCourseSuccess = new CreateCourseSuccess();
        CreateCourseError createCourseError = new CreateCourseError();
        #endregion

        #region 命令定义
        private RelayCommand _browsePictureCommand; //浏览图片命令
        private RelayCommand _removeCourseCoverCommand; //移除课群封面命令
        private RelayCommand _chooseStudentCommand; //选择学生命令
        private RelayCommand _removeStudentCommand; //移除学生命令
        private RelayCommand _choiceCoursePackageCommand; //选择课包命令
        private RelayCommand _previewCreateCourseCommand; //上一步命令
        private RelayCommand _nextCreateCourseCommand; //下一步命令
        private RelayCommand _cancelCreateCourseCommand; //取消命令

        #region 课群创建成功后的执行逻辑step3
        private RelayCommand _seeCourseListCommand; //查看课程列表的命令
        #endregion
        /// <summary>
        /// 浏览图片命令
        /// </summary>
        public System.Windows.Input.ICommand BrowsePictureCommand
        {
            get
            {
                if (_browsePictureCommand == null)
                {
                    // Each command is built on first access and cached in its field, so bindings
                    // and the student tiles share one instance.
                    _browsePictureCommand = new RelayCommand(param =>
                    {
                        // A WinForms file dialog filtered to png, jpg and jpeg. A file that no
                        // longer exists after selection is ignored.
                        System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
                        openFile.Filter = "图片|*.png;*.jpg;*.jpeg|PNG|*.png|JPG|*.jpg;*.jpeg";

                        if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            if (File.Exists(openFile.FileName))
                            {
                                // The chosen image goes through the cropping window. Only a
                                // confirmed crop changes the cover, and the cover then points to
                                // the cropped copy at ImgCutSavaPath, not to the original file.
                                ImageCuttingWindow imgWindow = new ImageCuttingWindow(openFile.FileName);
                                imgWindow.ShowDialog();

                                if (imgWindow.DialogResult.Value)
                                {
                                    CourseCoverUri = new Uri(imgWindow.ImgCutSavaPath);
                                }
                            }
                        }
                    });
                }
                return _browsePictureCommand;
            }
        }
        /// <summary>
        /// 移除课群封面命令
        /// </summary>
        public System.Windows.Input.ICommand RemoveCourseCoverCommand
        {
            get
            {
                if (_removeCourseCoverCommand == null)
                {
                    _removeCourseCoverCommand = new RelayCommand(param =>
                    {
                        // Restoring the default URI is enough to stop the upload, because
                        // CreateCourse skips uploading when the cover's path equals the default
                        // path.
                        CourseCoverUri = new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/MyCourseContent.png");
                    });
                }
                return _removeCourseCoverCommand;
            }
        }
        /// <summary>
        /// 选择学生名令
        /// </summary>
        public System.Windows.Input.ICommand ChooseStudentCommand
        {
            get
            {
                if (_chooseStudentCommand == null)
                {
                    _chooseStudentCommand = new RelayCommand(param =>
                    {
                        // The picker is given the current ids so it can show them as already
                        // chosen. Its result is read back from the SelectStudentViewModel
                        // singleton, not from the dialog.
                        SelectStudent select = new SelectStudent(SelectUserIds);
                        if (select.ShowDialog() == true)
                        {
                            // The list is rebuilt from scratch with the picker tile first and then
                            // one removable tile per chosen student, so earlier removals and
                            // additions are replaced by the picker's set.
                            SelectStudentList.Clear();
                            SelectStudentList.Add(new StudentModel()
                            {
                                Id = -1,
                                SelectStudentCommand = ChooseStudentCommand
                            });
                            foreach (var item in SelectStudentViewModel.Instance.SelectStudentList)
                            {
                                SelectStudentList.Add(new StudentModel()
                                {
                                    Id = item.Id,
                                    Name = item.Name,
                                    StudentNumber = item.StudentNumber,
                                    RemoveStudentCommand = RemoveStudentCommand
                                });
                            }
                            SelectUserIds = SelectStudentViewModel.Instance.SelectStudentList.Select(x => x.Id).ToList();
                            // The count sent to the server always follows SelectUserIds, which
                            // holds no placeholder.
                            myCourseInfo.StudentCount = SelectUserIds.Count();
                        }
                    });
                }
                return _chooseStudentCommand;
            }
        }
        /// <summary>
        /// 移除学生命令
        /// </summary>
        public System.Windows.Input.ICommand RemoveStudentCommand
        {
            get
            {
                if (_removeStudentCommand == null)
                {
                    _removeStudentCommand = new RelayCommand(param =>
                    {
                        // Only a StudentModel that is in the list is acted on; null, other types
                        // or stale items do nothing.
                        if (param == null) return;
                        var selectMo = param as StudentModel;
                        if (selectMo == null) return;
                        if (SelectStudentList.Contains(selectMo))
                        {
                            SelectStudentList.Remove(selectMo);
                            // The ids are recomputed from the list without the Id -1 tile. For
                            // tiles with ids -1, 7 and 9, removing 9 leaves SelectUserIds as [7]
                            // and StudentCount as 1.
                            SelectUserIds = SelectStudentList.Where(x => x.Id != -1).Select(x => x.Id).ToList();
                            myCourseInfo.StudentCount = SelectUserIds.Count();
                        }
                    });
                }
                return _removeStudentCommand;
            }
        }
        /// <summary>
        /// 选择课包命令
        /// </summary>
        public System.Windows.Input.ICommand ChoiceCoursePackageCommand
        {
            get
            {
                if (_choiceCoursePackageCommand == null)
                {
                    _choiceCoursePackageCommand = new RelayCommand(param =>
                    {
                        if (importCourseContentWindow == null)
                        {
                            // The import dialog's singleton is cleared only before the window is
                            // first created, so the dialog starts empty once and afterwards keeps
                            // its previous selection.
                            ImportCourseContentViewModel._instance = null;
                            importCourseContentWindow = new ImportCourseContentWindow();
                        }
                        // IsResult is cleared before each opening so that closing the dialog
                        // without confirming leaves the current content unchanged.
                        importCourseContentWindow.IsResult = false;
                        importCourseContentWindow.ShowDialog();
                        if (importCourseContentWindow.IsResult)
                        {
                            // The chosen content is taken from the dialog's singleton view model
                            // by reference.
                            CurrentImportCourseContent = ImportCourseContentViewModel.Instance.CurrentImportCourseContent;
                            if (CurrentImportCourseContent.ProjectPackageList == null)
                            {
                                // Content without a project list counts as no package, and the
                                // title is left as it is.
                                IsChoiceCoursePackage = false;
                            }
                            else
                            {
                                IsChoiceCoursePackage = CurrentImportCourseContent.ProjectPackageList.Count > 0 ? true : false;
                                // The package name replaces the title only while it still equals
                                // the constructor's placeholder, so a title typed by the user is
                                // kept.
                                if (myCourseInfo.Title == "新建课群")
                                {
                                    myCourseInfo.Title = CurrentImportCourseContent.CoursePackage.Name;
                                }
                            }
                        }
                    });
                }
                return _choiceCoursePackageCommand;
            }
        }
        /// <summary>
        /// 上一步命令
        /// </summary>
        public System.Windows.Input.ICommand PreviewCreateCourseCommand
        {
            get
            {
                if (_previewCreateCourseCommand == null)
                {
                    _previewCreateCourseCommand = new RelayCommand(param =>
                    {
                        // When Globals.RepeatClick reports a repeated click within the given
                        // interval, the click is dropped.
                        if (Globals.RepeatClick(300d)) return;
                        // The step never goes below 1.
                        if (CurrentStep > 1)
                        {
                            CurrentStep--;
                        }
                    });
                }
                return _previewCreateCourseCommand;
            }
        }
        /// <summary>
        /// 下一步命令
        /// </summary>
        public System.Windows.Input.ICommand NextCreateCourseCommand
        {
            get
            {
                if (_nextCreateCourseCommand == null)
                {
                    _nextCreateCourseCommand = new RelayCommand(param =>
                    {
                        if (Globals.RepeatClick(300d)) return;
                        // Nothing happens until the form passes IsValidated, so an invalid form
                        // keeps the user on step 1.
                        if (myCourseInfo.IsValidated)
                        {
                            // The step changes first, so the progress view is on screen before
                            // CreateCourse starts. Only the move to step 2 starts a save.
                            CurrentStep++;
                            if (CurrentStep == 2)
                            {
                                CreateCourse();
                            }
                        }
                    });
                }
                return _nextCreateCourseCommand;
            }
        }
        /// <summary>
        /// 取消命令
        /// </summary>
        public System.Windows.Input.ICommand CancelCreateCourseCommand
        {
            get
            {
                if (_cancelCreateCourseCommand == null)
                {
                    _cancelCreateCourseCommand = new RelayCommand(param =>
                    {
                        if (createWindow != null)
                        {
                            // Closing the window is all that cancelling does; any save or import
                            // already running on a background task is not stopped here.
                            createWindow.Close();
                        }
                    });
                }

                return _cancelCreateCourseCommand;
            }
        }
        /// <summary>
        /// 查看课程列表的命令
        /// </summary>
        public System.Windows.Input.ICommand SeeCourseListCommand
        {
            get
            {
                if (_seeCourseListCommand == null)
                {
                    _seeCourseListCommand = new RelayCommand(param =>
                    {
                        // The same repeat-click guard as the step commands, here with a shorter
                        // interval.
                        if (Globals.RepeatClick(250f)) return;
                        if (createWindow != null)
                        {
                            createWindow.Close();
                        }
                        // Switches the main window to the course page before a new content view is
                        // put on it.
                        Globals.mainWindowNew.btMyCourse_Click(null, null);
                        if (Globals.Is32BitSystem && Globals.OperationSystem != "Windows 10")
                        {
                            // On 32-bit systems other than Windows 10 the course project singleton
                            // is cleared, so the content view gets a new one.
                            CourseProjectViewModel._instance = null;
                        }
                        // SelectedCourseInfo is the course SaveModel inserted and selected, so
                        // this opens the course that was just created.
                        PageMyCourseViewModel.Instance.ShowControl = new CourseContentControl(PageMyCourseViewModel.Instance.SelectedCourseInfo);
                    });
                }
                return _seeCourseListCommand;
            }
        }
        #endregion

        #region 当前课群保存方法
        /// <summary>
        /// 保存课群方法
        /// </summary>
        private void CreateCourse()
        {
            try
            {
                //课群创建model
                CubeCourseInfo webMyCourseModel = new CubeCourseInfo()
                {
                    Id = myCourseInfo.Id,
                    ClassTimeLength = myCourseInfo.ClassTimeLength,
                    CreateUserName = myCourseInfo.CreateUserName,
                    EndDate = myCourseInfo.EndDate,
                    Remark = myCourseInfo.Remark,
                    StartDate = myCourseInfo.StartDate,
                    Status = myCourseInfo.Status,
                    StudentCount = myCourseInfo.StudentCount,
                    Title = myCourseInfo.Title,
                    ClassName = myCourseInfo.ClassName,
                    CourseExplain = myCourseInfo.CourseExplain,
                    SelectUserId = SelectUserIds,
                    CourseImg = myCourseInfo.CourseImg,
                    IsJoin = myCourseInfo.IsJoin
                };
                // The group model needs the ids as long, so the list of ints is copied into a new
                // array of the same length.
                long[] tempSelectUserIds = new long[SelectUserIds.Count()];
                for (int i = 0; i < SelectUserIds.Count; i++)
                {
                    tempSelectUserIds[i] = SelectUserIds[i];
                }
                // Exactly one group is sent, and it holds every chosen student, so the GroupCount
                // default of the form is not used here.
                webMyCourseModel.GroupModels = new CubeCourseGroupInputModel[1];
                webMyCourseModel.GroupModels[0] = new CubeCourseGroupInputModel()
                {
                    GroupName = "分组一",
                    UserId = tempSelectUserIds
                };
                webMyCourseModel.IsView = myCourseInfo.IsView;
                if (IsChoiceCoursePackage)//选择了课包的情况
                {
                    // A course package sends its id and project ids; any other content type sends
                    // the source id as SelectCourseId and the project ids as an array.
                    if (CurrentImportCourseContent.ContentType == CourseContentEnum.CoursePackage)
                    {
                        webMyCourseModel.CoursePackageId = CurrentImportCourseContent.CoursePackage.ID;
                        webMyCourseModel.ProjectIds = CurrentImportCourseContent.ProjectPackageList.Select(x => x.ID).ToList();
                    }
                    else
                    {
                        webMyCourseModel.SelectCourseId = CurrentImportCourseContent.CoursePackage.ID;
                        webMyCourseModel.SelectCoursePackageIdList = CurrentImportCourseContent.ProjectPackageList.Select(x => x.ID).ToArray();
                    }
                }
                
                //如果用户设置了课群封面，那么需要上传课群封面
                if (CourseCoverUri.AbsolutePath != "/veldaza.DallaVel.WPF;component/Resources/MyCourseContent.png")
                {
                    // Upload runs on a background task. On completion the handler saves the course
                    // with the uploaded path; on failure or a thrown error the wizard goes to the
                    // error step, and no course is saved.
                    Task task = new Task(() => {
                        UploadThumbnail uploadThumbnail = new UploadThumbnail();
                        uploadThumbnail.Tag = webMyCourseModel;
                        uploadThumbnail.UploadCompleted += UploadThumbnail_UploadCompleted;
                        uploadThumbnail.UploadFaulted += UploadThumbnail_UploadFaulted;
                        
                        try
                        {
                            uploadThumbnail.Start(CourseCoverUri.LocalPath);//获取新截取的图片到缓冲文件夹
                        }
                        catch (Exception)
                        {
                            UploadThumbnail_UploadFaulted(uploadThumbnail, EventArgs.Empty);
                        }
                    });
                    task.Start();
                }
                else
                {
                    // Without a custom cover the course is saved at once and keeps the CourseImg
                    // of the form.
                    SaveModel(webMyCourseModel);
                }
            }
            catch (Exception ex)
            {
                // An exception while the request is built is only logged, and no save or progress
                // task is started.
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
        /// <summary>
        /// 图片上传成功的操作
        /// </summary>
        /// <param name="o">UploadThumbnail对象</param>
        /// <param name="path">图片地址</param>
        private void UploadThumbnail_UploadCompleted(object o, string path)
        {
            // The model is carried in the uploader's Tag. The uploaded path is written to both the
            // request and the form before the save is sent.
            if ((o as UploadThumbnail).Tag != null)
            {
                CubeCourseInfo cubeTrainingModel = (o as UploadThumbnail).Tag as CubeCourseInfo;
                cubeTrainingModel.CourseImg = myCourseInfo.CourseImg = path;
                SaveModel(cubeTrainingModel);
            }
        }
        /// <summary>
        /// 图片上传失败的操作
        /// </summary>
        private void UploadThumbnail_UploadFaulted(object sender, EventArgs e)
        {
            // The step is changed through the dispatcher because this handler can be called from
            // the upload task's thread.
            IsWaitVisibility = Visibility.Collapsed;
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                CurrentStep = 4;
            }));
        }

        /// <summary>
        /// 提交课群对象，进行保存操作
        /// </summary>
        /// <param name="cubeCourseModel">课群对象</param>
        private void SaveModel(CubeCourseInfo cubeCourseModel)
        {
            // The request and reply handling run on a background task, while the progress task
            // below is started at once and waits on CourseSuccess.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    //课群创建信息提交
                    string CreateOutPut = TerminalPool.Read<string>(TerminalPool.CommandList["AddCourses"].SetValue(null, cubeCourseModel).
                        SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", logAction + cubeCourseModel.Title, "", ""));
                    
                    // An empty reply counts as failure and sets CourseSuccess to 2, which sends
                    // the progress task to the error step.
                    if (string.IsNullOrEmpty(CreateOutPut))//如果没有返回创建课群失败
                    {
                        CourseSuccess = 2;
                    }
                    else
                    {
                        // The reply is split on "|": the first part is the course code and the
                        // second the new course id. A reply such as "482913|57" gives code
                        // "482913", id 57 and InvitedCode 4, 8, 2, 9, 1, 3.
                        string[] splitValue = CreateOutPut.ToString().Split('|');
                        if (splitValue.Length < 2)
                        {
                            // A reply without a "|" is a failure. A second part that is not a
                            // number makes Convert.ToInt32 throw, and the catch below also sets 2.
                            CourseSuccess = 2;
                            return;
                        }
                        string temp = splitValue[0];
                        resultCourseID =  Convert.ToInt32( splitValue[1]);

                        int InviteCode = 0;
                        InvitedCode.Clear();
                        // Each character of the code that parses as a digit is added as one entry;
                        // other characters are skipped.
                        for (int i = 0; i < temp.ToString().Length; i++) if (int.TryParse(temp.ToString()[i].ToString(), out InviteCode)) InvitedCode.Add(InviteCode);
                        // This releases the waiting progress task while the rest of this method,
                        // including adding the course to the list and loading its image, still
                        // runs.
                        CourseSuccess = 1;
                        MyCourseInfo model = new MyCourseInfo(cubeCourseModel)
                        {
                            Id = resultCourseID,
                            UniqueCode = temp
                        };
                        // The new list item is wired to the same commands and open event as the
                        // items already on the course page.
                        model.EventOpenCommand += PageMyCourseViewModel.Instance.MyCourseInfo_EventOpenCommand;
                        model.EditorCourseCommand = PageMyCourseViewModel.Instance.EditorCourseCommand;
                        model.EndCourseCommand = PageMyCourseViewModel.Instance.EndCourseCommand;
                        model.DeleteCourseCommand = PageMyCourseViewModel.Instance.DeleteCourseCommand;
                        model.DownLoadCourseCommand = PageMyCourseViewModel.Instance.DownLoadCourseCommand;
                        model.OpenCourseCommand = PageMyCourseViewModel.Instance.OpenCourseCommand;
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            // The course list is changed on the UI thread. The new course goes to
                            // the top and becomes the selection that SeeCourseListCommand opens.
                            PageMyCourseViewModel.Instance.MyCourseList.Insert(0, model);
                            PageMyCourseViewModel.Instance.SelectedCourseInfo = model;
                            PageMyCourseViewModel.Instance.SelectedCourseInfo.IsSelected = true;
                            // After the insert the list holds at least one course, so this sets
                            // the empty-list notice to Collapsed.
                            PageMyCourseViewModel.Instance.IsNoDataVisibility = PageMyCourseViewModel.Instance.MyCourseList.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                        }));

                        #region 新建课群图标
                        //新建课程后设置图标
                        if (!string.IsNullOrWhiteSpace(model.CourseImg))
                        {
                            // The local copy is named after the text after the last "/" of the
                            // image URL and kept in the temp folder, so an image already there is
                            // not downloaded again.
                            int num = (model.CourseImg).LastIndexOf("/", StringComparison.Ordinal) + 1;
                            string localFilePath = Globals.appDataPathTemp + model.CourseImg.Substring(num);

                            try
                            {
                                if (File.Exists(localFilePath))
                                {
                                    model.ImageBit = ImageBrushCommand.getBitmapImage(localFilePath);
                                }
                                else
                                {
                                    WebClient downImg = new WebClient();
                                    // The image is downloaded with the suffix shown added to its
                                    // URL, and the bitmap is made on the UI thread. A failed load
                                    // is only logged and leaves the course without an image.
                                    downImg.DownloadFile(model.CourseImg + "@s_1,w_100,h_100", localFilePath);
                                    System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                                    {
                                        try
                                        {
                                            model.ImageBit = ImageBrushCommand.getBitmapImage(localFilePath);
                                        }
                                        catch (Exception ex)
                                        {
                                            ILog logger = LogManager.GetLogger("Error");
                                            logger.Error(ex.Message, ex);
                                        }
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                ILog logger = LogManager.GetLogger("Error");
                                logger.Error(ex.Message, ex);
                            }
                        }
                        else
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                // A course without an image gets the built-in default cover.
                                model.ImageBit = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/MyCourseContent.png"));
                            }));
                        }
                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while saving is a failure, so the waiting progress task shows
                    // the error step.
                    CourseSuccess = 2;
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(ex.Message, ex);
                }
            });

            // The per-project progress with downloads runs only for a course package that has
            // projects; every other case waits for the save alone.
            if (!IsChoiceCoursePackage)
            {
                NoCoursePackageProgressbar();
            }
            else
            {
                if (CurrentImportCourseContent.ContentType == CourseContentEnum.CoursePackage)
                {
                    ComputeProgressbar();
                }
                else
                {
                    NoCoursePackageProgressbar();
                }
            }
        }
        /// <summary>
        /// 没有课程包时进入停顿等待完成的进度条页面
        /// </summary>
        private void NoCoursePackageProgressbar()
        {
            // A single unit of progress stands for the save itself.
            ProjectPackageCount = 1;
            Task.Factory.StartNew(() =>
            {
                // The loop polls every 200 milliseconds until SaveModel sets 1 or 2; the flag is
                // not reset until the loop ends.
                while (CourseSuccess == 0)
                {
                    Thread.Sleep(200);
                }
                if (CourseSuccess == 1) //如果创建课群成功
                {
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // The bar is filled and held for half a second so the user can see it
                        // complete before the success view appears.
                        CompleteProjectCount = 1;
                    }));//完成课群的创建

                    Thread.Sleep(500);

                    System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // The shared state is reset before the step changes, so a later save
                        // starts from CourseSuccess 0 and an empty bar.
                        CourseSuccess = 0;
                        ProjectPackageCount = 0;
                        CompleteProjectCount = 0;
                        HaveinProjectName = "课程";
                        CurrentStep = 3;
                    }));
                }
                else  //创建失败显示失败界面
                {
                    Thread.Sleep(500);
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        CourseSuccess = 0;
                        ProjectPackageCount = 0;
                        CompleteProjectCount = 0;
                        HaveinProjectName = "课程";
                        CurrentStep = 4;
                    }));
                }
            });
        }
        /// <summary>
        /// 创建课群时进行当前进度条的转动
        /// </summary>
        private void ComputeProgressbar()
        {
            // The bar's total is the number of projects; with none, no task starts and the wizard
            // stays on step 2.
            ProjectPackageCount = CurrentImportCourseContent.ProjectPackageList.Count;
            if (ProjectPackageCount > 0)
            {
                // CompleteProjectCount is 0 here, so the name shown while waiting is the first
                // project's.
                HaveinProjectName = CurrentImportCourseContent.ProjectPackageList[CompleteProjectCount].Name;
                Task.Factory.StartNew(() =>
                {
                    #region 等待课群保存结果
                    while (CourseSuccess == 0)
                    {
                        Thread.Sleep(200);
                    }
                    #endregion
                    
                    if (CourseSuccess == 1) //如果创建课群成功
                    {
                        #region 课群创建成功
                        // Projects are imported one after another on this background task. Each
                        // step raises the counter before its import, so the bar shows the project
                        // in progress.
                        foreach (var item in CurrentImportCourseContent.ProjectPackageList)
                        {
                            ProjectProgressContent = "";
                            CompleteProjectCount++;
                            HaveinProjectName = item.Name;

                            #region 去数据库请求项目Id
                            // The import copies a project from the source package into the new
                            // course, which is why it needs resultCourseID from SaveModel.
                            ImportProjectModel importProject = new ImportProjectModel()
                            {
                                NewCourseId = resultCourseID,
                                OldPackageId = CurrentImportCourseContent.CoursePackage.ID,
                                ProjectId = item.ID
                            };

                            int projectId = TerminalPool.Read<int>(TerminalPool.CommandList["ImportProject"].SetValue(null, importProject, 180000));
                            // A result of 0 means no project was created, so its tasks are skipped
                            // and the next project goes on.
                            if (projectId == 0) continue;
                            #endregion

                            #region 获取项目包里面的任务
                            // This fills the static list that DownLoadTaskFile reads, so it has to
                            // happen before DownLoadTaskFile is called.
                            ProjectInTaskList = TerminalPool.Read<ObservableCollection<ProjectInTaskModel>>(TerminalPool.CommandList["GetTaskResInProject"].SetValue(new string[] { projectId.ToString() }));
                            // With no task list the project counts as done, with nothing
                            // downloaded or built.
                            if (ProjectInTaskList == null) continue;
                            #endregion

                            #region 下载资源
                            DownLoadTaskFile();
                            #endregion
                        }
                        #endregion

                        // After all projects, the shared state is reset on the UI thread before
                        // the success step is shown, even if some projects were skipped.
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            CourseSuccess = 0;
                            ProjectPackageCount = 0;
                            CompleteProjectCount = 0;
                            HaveinProjectName = "课程";
                            ProjectProgressContent = "";
                            CurrentStep = 3;
                        }));
                    }
                    else //创建失败显示失败界面
                    {
                        Thread.Sleep(500);
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            // On failure the project imports never run; the state is reset and the
                            // error step is shown.
                            CourseSuccess = 0;
                            ProjectPackageCount = 0;
                            CompleteProjectCount = 0;
                            HaveinProjectName = "课程";
                            CurrentStep = 4;
                        }));
                    }
                });
            }
        }
        /// <summary>
        /// 下载任务文件的资源
        /// </summary>
        private void DownLoadTaskFile()
        {
            try
            {
                string fileUrl = "";
                // The queue holds only the current project's tasks, so each call starts empty.
                DownloadList.Clear();
                foreach (var model in ProjectInTaskList)
                {
                    fileUrl = model.Url;
                    // The extension is the text after the last "." of the URL; for a URL ending in
                    // /files/t1.jgt it is jgt and the file name below is t1.jgt.
                    string fileExt = fileUrl.Substring(fileUrl.LastIndexOf(".") + 1);
                    // Only the four task file types are imported. A URL with any other extension is
                    // skipped, and the remaining tasks of this project go on.
                    if (fileExt != TaskFileEnum.jgw.ToString() && fileExt != TaskFileEnum.jge.ToString() && fileExt != TaskFileEnum.jgt.ToString() && fileExt != TaskFileEnum.jgs.ToString())
                    {
                        continue;
                    }

                    string fileName = fileUrl.Substring(fileUrl.LastIndexOf("/") + 1);
                    // An empty file name, from a URL ending in "/", ends the whole method, so the
                    // tasks after it in this project are not processed.
                    if (string.IsNullOrEmpty(fileName)) return;
                    fileName = Globals.appCachePath + @"\" + fileName;

                    // A file already in the cache folder is used as it is, without a download.
                    if (File.Exists(fileName))
                    {
                        model.IsDownLoad = true;
                        model.LocalPath = fileName;
                    }
                    else
                    {
                        // The transfer is named after the task's id, name and URL and writes into
                        // the cache folder, the same path the cache check above uses next time.
                        model.DownloadModel = new DownloadModel<object>(new TransMissionInfo()
                        {
                            Id = model.Id,
                            Name = model.Name,
                            Url = model.Url,
                            LocalPath = fileName
                        }, 0);
                        // The listener marks the task as downloaded and starts the next queued
                        // transfer whenever a status changes.
                        model.DownloadModel.PropertyChanged += DownModel_PropertyChanged;
                        DownloadList.Add(model);
                        // GetStart starts this transfer unless another one is already running.
                        GetStart();
                    }

                    // This blocks the import task until the file is present. For a cached file
                    // IsDownLoad is already true, so the loop ends before DownloadModel, which
                    // stays unset, is read.
                    while (!model.IsDownLoad && model.DownloadModel.Status != DownloadStatus.Complete && model.DownloadModel.Status != DownloadStatus.Stopping)
                    {
                        Thread.Sleep(200);
                    }
                    // Only a task whose file arrived is built; a transfer that ended in Stopping
                    // leaves the task without an import.
                    if (model.IsDownLoad)
                    {
                        ProjectProgressContent = "正在导入:" + model.Name;
                        BuildTask(model);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and ends the downloads for this project; the next project
                // still goes on.
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
        /// <summary>
        /// 启动下载
        /// </summary>
        private void GetStart()
        {
            // At most one transfer runs at a time: with one already downloading, nothing is
            // started.
            if (DownloadList.Count(model => model.DownloadModel.Status == DownloadStatus.Downloading) == 1) return;

            for (int i = 0; i < DownloadList.Count; i++)
            {
                // Queued transfers are started in list order, taking Waiting or Stop ones, until
                // one is running.
                if (DownloadList[i].DownloadModel.Status == DownloadStatus.Waiting || _DownloadList[i].DownloadModel.Status == DownloadStatus.Stop)
                {
                    DownloadList[i].DownloadModel.Status = DownloadStatus.Downloading;
                    DownloadList[i].DownloadModel.Download();
                    ProjectProgressContent = "初始化:" + DownloadList[i].Name;
                    //保证同时只有一个下载
                    if (_DownloadList.Count(model => model.DownloadModel.Status == DownloadStatus.Downloading) == 1) return;
                }
            }
        }
        /// <summary>
        /// 下载状态变化时的处理
        /// </summary>
        private void DownModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender is the DownloadModel, and its Id matches the task it was created for in
            // DownLoadTaskFile.
            DownloadModel<object> model = sender as DownloadModel<object>;
            switch (e.PropertyName)
            {
                case "Status":
                    {
                        // On completion the task is marked downloaded with the local path, which
                        // ends the waiting loop in DownLoadTaskFile, and then the next queued
                        // transfer is started.
                        if (model.Status == DownloadStatus.Complete)
                        {
                            ProjectInTaskModel projectInTaskModel = DownloadList.FirstOrDefault(m => m.Id == model.Id);
                            // A completed transfer whose task is no longer in the queue returns
                            // without starting another transfer.
                            if (projectInTaskModel == null) return;
                            projectInTaskModel.IsDownLoad = true;
                            projectInTaskModel.LocalPath = model.LocalPath;

                            GetStart();
                        }
                        else if (model.Status == DownloadStatus.Stopping || model.Status == DownloadStatus.Waiting)
                        {
                            // A transfer that stops or goes back to waiting also lets GetStart
                            // start the next queued one.
                            GetStart();
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// 生成试题
        /// </summary>
        /// <param name="taskModel"></param>
        private void BuildTask(ProjectInTaskModel taskModel)
        {
            // Type 2 is built from the file as a subjective task in the new course under the
            // task's parent. Every other type goes to the objective branch.
            if (taskModel.TaskType == 2)//如果是创建主观题
            {
                CubeTrainingModel cubeTrainingModel = CreateTask.SubjectiveJgtLoadPath(taskModel.LocalPath, taskModel.Name,resultCourseID,taskModel.ParentId,taskModel.Url);
                if (cubeTrainingModel == null) return;

                // IsBuild is set once the data call returns, whatever value res holds.
                int res = CreateTask.SubjectiveJgtData(cubeTrainingModel);
                taskModel.IsBuild = true;
            }
            else
            {
                CubeExerciseModel cubeExerciseModel = CreateTask.ObjectiveJgwLoadPath(taskModel.LocalPath, taskModel.Name);
                if (cubeExerciseModel == null) return;

                // The exercise's images are uploaded first; if that fails, no task is created and
                // IsBuild stays false.
                bool uploadBitImg = CreateTask.ObjectiveJgwUploadImages(cubeExerciseModel);
                if (uploadBitImg)
                {
                    // This flag is false only for type 3 and is passed on to ObjectiveJgwData.
                    bool createNoResTask = !(taskModel.TaskType == 3);
                    // Types 3, 4 and 1 each set redo, validation and answer viewing; any other
                    // type keeps the values loaded from the file.
                    switch (taskModel.TaskType)
                    {
                        case 3:
                            {
                                cubeExerciseModel.IsAllowRedo = true;
                                cubeExerciseModel.IsValidate = false;
                                cubeExerciseModel.TimeToViewAnswer = 0;
                                break;
                            }
                        case 4:
                            {
                                cubeExerciseModel.IsAllowRedo = false;
                                cubeExerciseModel.IsValidate = true;
                                cubeExerciseModel.TimeToViewAnswer = 1;
                                break;
                            }
                        case 1:
                            {
                                cubeExerciseModel.IsAllowRedo = true;
                                cubeExerciseModel.IsValidate = true;
                                cubeExerciseModel.TimeToViewAnswer = 0;
                                break;
                            }
                    }
                    // A nonzero result means the task was created, and only then is it marked
                    // built.
                    int res = CreateTask.ObjectiveJgwData(cubeExerciseModel, resultCourseID, taskModel.ParentId, taskModel.Url, createNoResTask);
                    if (res != 0)
                    {
                        taskModel.IsBuild = true;
                    }
                }
            }
        }
        #endregion
    }
}
