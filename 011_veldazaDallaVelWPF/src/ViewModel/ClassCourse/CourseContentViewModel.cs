/*
 * Backs the detail page of one course. The constructor takes the course, clears the shared student
 * selection, reinitializes the course project singleton and builds one activity item view model
 * per activity type for the page to bind. The commands then act on that course: returning to the
 * teacher or student course list through the PageMyCourseViewModel singleton, opening modal
 * dialogs for editing, sharing and student management, and opening the teaching-data report in a
 * browser dialog. PageMyCourseViewModel, CourseProjectViewModel and StudentManageViewModel are
 * singletons that other views also read, so creating this view model and running its commands
 * changes their state.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CoursePackage.Student;
using veldaza.DallaVel.WPF.Model.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Student;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.View.ClassCourse;
using veldaza.DallaVel.WPF.View.ClassCourse.Student;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.Communication;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;


namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse
{
    /// <summary>
    /// Holds one course's page state, and every command here reads CurrentCourse. The constructor
    /// sets it from its argument and dereferences it at once, so a null course throws during
    /// construction.
    /// </summary>
    public class CourseContentViewModel : BaseViewModel
    {
        /// <summary>
        /// 当前课程
        /// </summary>
        private MyCourseInfo _currentCourse = null;

        //学生列表
        private static ObservableCollection<CourseStudentModel> _studentList = new ObservableCollection<CourseStudentModel>();

        public MyCourseInfo CurrentCourse
        {
            get { return _currentCourse; }
            set
            {
                _currentCourse = value;
                RaisePropertyChanged("CurrentCourse");
            }
        }
        //返回课程列表命令
        private veldaza.DallaVel.WPF.Control.RelayCommand _returnCourseListCommand = null;
        //编辑课程命令
        private veldaza.DallaVel.WPF.Control.RelayCommand _editorCourseCommand = null;
        //分享课程命令
        private RelayCommand _shareCourseCommand = null;
        //教学数据命令
        private RelayCommand _dataCourseCommand = null;

        /// <summary>
        /// Command for the student-management dialog. Like the other command fields, it is created
        /// on the first read of its property and then cached.
        /// </summary>
        private RelayCommand _studentCourseCommand = null;

        /// <summary>
        /// 学生列表
        /// </summary>
        public static ObservableCollection<CourseStudentModel> StudentList
        {
            // Reads the StudentManageViewModel singleton's SelectStudentList, so every instance of
            // this class and the student-management view see the same collection.
            get { return StudentManageViewModel.Instance.SelectStudentList; }
            set { _studentList = value; }
        }

        #region 教学活动item视图
        private TeachingActivityItemViewModel teachingActivityTask;
        public TeachingActivityItemViewModel TeachingActivityTask
        {
            get { return teachingActivityTask; }
            set
            {
                teachingActivityTask = value;
                this.RaisePropertyChanged("TeachingActivityTask");
            }
        }

        private TeachingActivityItemViewModel teachingActivityPractice;
        public TeachingActivityItemViewModel TeachingActivityPractice
        {
            get { return teachingActivityPractice; }
            set
            {
                teachingActivityPractice = value;
                this.RaisePropertyChanged("TeachingActivityPractice");
            }
        }

        private TeachingActivityItemViewModel teachingActivityQuestionnaire;
        public TeachingActivityItemViewModel TeachingActivityQuestionnaire
        {
            get { return teachingActivityQuestionnaire; }
            set
            {
                teachingActivityQuestionnaire = value;
                this.RaisePropertyChanged("TeachingActivityQuestionnaire");
            }
        }

        private TeachingActivityItemViewModel teachingActivityHomework;
        public TeachingActivityItemViewModel TeachingActivityHomework
        {
            get { return teachingActivityHomework; }
            set
            {
                teachingActivityHomework = value;
                this.RaisePropertyChanged("TeachingActivityHomework");
            }
        }

        private StudentManageViewModel studentManageViewModel;
        public StudentManageViewModel StudentManageViewModel
        {
            get { return studentManageViewModel; }
            set { studentManageViewModel = value; RaisePropertyChanged("StudentManageViewModel"); }
        }

        private TeachingActivityItemViewModel teachingActivitySign;
        public TeachingActivityItemViewModel TeachingActivitySign
        {
            get { return teachingActivitySign; }
            set
            {
                teachingActivitySign = value;
                this.RaisePropertyChanged("TeachingActivitySign");
            }
        }
        #endregion
        public CourseContentViewModel(MyCourseInfo currentCourse)
        {
            // Clearing here empties that shared selection, so a new course page starts with no
            // students left selected from an earlier course.
            StudentList.Clear();
            // CurrentCourse is set before anything else because the following calls read its Id
            // and IsEnd. The project view model gets true as its second argument only when IsEnd
            // is 0.
            CurrentCourse = currentCourse;

            //课程项目
            CourseProjectViewModel.Instance.Initializetion(CurrentCourse.Id, CurrentCourse.IsEnd == 0);

            //课程教学活动
            TeachingActivityTask = new TeachingActivityItemViewModel(CurrentCourse.Id, ActivityTypeEnum.Task);
            // Each activity type gets its own item view model keyed by the same course id. The
            // properties raise change notifications, so bindings pick up the new instances.
            TeachingActivityPractice = new TeachingActivityItemViewModel(CurrentCourse.Id, ActivityTypeEnum.Practice);
            TeachingActivityQuestionnaire = new TeachingActivityItemViewModel(CurrentCourse.Id, ActivityTypeEnum.Questionnaire);
            TeachingActivityHomework = new TeachingActivityItemViewModel(CurrentCourse.Id, ActivityTypeEnum.Homework);
            TeachingActivitySign = new TeachingActivityItemViewModel(CurrentCourse.Id, ActivityTypeEnum.Sign);
        }

        public ICommand ReturnCourseListCommand
        {
            get
            {

                // Created on first read and cached, so every later read returns the same command
                // instance.
                if (this._returnCourseListCommand == null)
                {
                    this._returnCourseListCommand = new veldaza.DallaVel.WPF.Control.RelayCommand(new Action<object>((object param) =>
                    {
                        // Teachers return to the teaching course list and everyone else to the
                        // student course list. The page swaps its content by setting ShowControl
                        // on the shared PageMyCourseViewModel.
                        if (veldaza.DallaVel.WPF.Common.GlobalVariable.IsETeacher)
                        {
                            PageMyCourseViewModel.Instance.ShowControl = PageMyCourseViewModel.Instance.TeachCourseListControl;
                        }
                        else
                        {
                            PageMyCourseViewModel.Instance.ShowControl = PageMyCourseViewModel.Instance.StudentCourseListControl;
                        }
                    }));
                }
                return _returnCourseListCommand;
            }
        }

        public ICommand EditorCourseCommand
        {
            get
            {

                if (this._editorCourseCommand == null)
                {
                    this._editorCourseCommand = new veldaza.DallaVel.WPF.Control.RelayCommand(new Action<object>((object param) =>
                    {
                        // The dialog gets a new MyCourseInfo with seven fields copied from
                        // CurrentCourse, so edits in the dialog do not touch CurrentCourse itself.
                        // Fields not copied keep their defaults in the copy.
                        MyCourseInfo myCourse = new MyCourseInfo();

                        myCourse.Id = CurrentCourse.Id;
                        myCourse.Title = CurrentCourse.Title;
                        myCourse.UniqueCode = CurrentCourse.UniqueCode;
                        myCourse.StudentCount = CurrentCourse.StudentCount;
                        myCourse.IsJoin = CurrentCourse.IsJoin;
                        myCourse.CourseImg = CurrentCourse.CourseImg;
                        myCourse.ImageBit = CurrentCourse.ImageBit;
                        EditorCourseWindow wnd = new EditorCourseWindow(myCourse);
                        // ShowDialog blocks until the editor window closes.
                        wnd.ShowDialog();
                    }));
                }
                return _editorCourseCommand;
            }
        }

        public ICommand ShareCourseCommand
        {
            get
            {

                if (this._shareCourseCommand == null)
                {
                    this._shareCourseCommand = new veldaza.DallaVel.WPF.Control.RelayCommand(new Action<object>((object param) =>
                    {
                        ShareCourseInput course = new ShareCourseInput();
                        // Id and title come from the selected course on PageMyCourseViewModel, not
                        // from CurrentCourse, so sharing depends on that page's selection being
                        // set.
                        course.CourseId = PageMyCourseViewModel.Instance.SelectedCourseInfo.Id;
                        course.Title = PageMyCourseViewModel.Instance.SelectedCourseInfo.Title;
                        ShareCourseWindow wnd = new ShareCourseWindow(course);
                        wnd.ShowDialog();
                    }));
                }
                return _shareCourseCommand;
            }
        }

        public ICommand DataCourseCommand
        {
            get
            {

                if (this._dataCourseCommand == null)
                {
                    this._dataCourseCommand = new veldaza.DallaVel.WPF.Control.RelayCommand(new Action<object>((object param) =>
                    {
                        string url = "";


                        // Teachers get the course summary report. Others get their own report,
                        // built from the logged-in user id and the course id. For example, with
                        // user 7 and course 42 the student URL ends in
                        // /report/StudentCourseClient?id=7&courseid=42.
                        if (veldaza.DallaVel.WPF.Common.GlobalVariable.IsETeacher)
                        {
                            url = TerminalPool.WebApiAddress2 + string.Format("/CourseReport/Summary?id={0}", CurrentCourse.Id);
                        }
                        else
                        {
                            url = TerminalPool.WebApiAddress2 + "/report/";
                            url += string.Format("StudentCourseClient?id={0}&courseid={1}", Globals.LoginUserInfo.UserId, CurrentCourse.Id);
                        }

                        // Opens the built URL in the modal browser dialog titled 教学数据.
                        TestAndExerciseWebBrower.ShowWebBrowerDialog(url, "教学数据");
                    }));
                }
                return _dataCourseCommand;
            }
        }

        public ICommand StudentCourseCommand
        {
            get
            {

                if (this._studentCourseCommand == null)
                {
                    this._studentCourseCommand = new veldaza.DallaVel.WPF.Control.RelayCommand(new Action<object>((object param) =>
                    {
                        // The singleton is initialized with this course's id before the window
                        // opens. The window takes no argument, so this step is what ties it to the
                        // course.
                        StudentManageViewModel.Instance.Initializetion(CurrentCourse.Id);
                        StudentManageWindow wnd = new StudentManageWindow();
                        wnd.ShowDialog();
                    }));
                }
                return _studentCourseCommand;
            }
        }
    }
}
