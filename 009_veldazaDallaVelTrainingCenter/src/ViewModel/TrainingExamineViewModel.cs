/*
 * Loads the exam tasks into an observable list for a WPF view and exposes commands to add, finish,
 * open, remove and start exams and to view their scores. The constructor picks the teacher or
 * student loader from the global role. Each loader fetches models on a background task and posts
 * every list change back to the UI thread through DispatcherHelper. LoadingVisibility stays
 * visible until the first item arrives, and NullVisibility turns on when a load ends with an empty
 * list. Messenger links it to other views: it listens on "AddedExam" to reload and sends on
 * "ExamAdd", "ShowExamRecord" and "NavigationControl".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using veldaza.DallaVel.TrainingCenter.View;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.Model;
using System.Threading.Tasks;
using veldaza.DallaVel.Core.ApiData;
using GalaSoft.MvvmLight.Threading;
using System.Threading;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class TrainingExamineViewModel : ViewModelBase
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private Visibility loadingVisibility;
        /// <summary>
        /// 加载提示
        /// </summary>
        public Visibility LoadingVisibility
        {
            get { return loadingVisibility; }
            set
            {
                loadingVisibility = value;
                RaisePropertyChanged(() => LoadingVisibility);
            }
        }
        private Visibility nullVisibility;
        /// <summary>
        /// 空提示
        /// </summary>
        public Visibility NullVisibility
        {
            get { return nullVisibility; }
            set
            {
                nullVisibility = value;
                RaisePropertyChanged(() => NullVisibility);
            }
        }
        /// <summary>
        /// 任务模型集合
        /// </summary>
        private ObservableCollection<TaskExamModel> taskExamModels = new ObservableCollection<TaskExamModel>();
        public ObservableCollection<TaskExamModel> TaskExamModels
        {
            get { return taskExamModels; }
            set { taskExamModels = value; RaisePropertyChanged(() => TaskExamModels); }
        }
        private Visibility teachingVisibility;
        /// <summary>
        /// 新增考核按钮显示隔离
        /// </summary>
        public Visibility TeachingVisibility
        {
            get { return teachingVisibility; }
            set { teachingVisibility = value; RaisePropertyChanged(() => TeachingVisibility); }
        }
        /// <summary>
        /// Shared by the teacher loader, the finish command and the remove command; the student
        /// loader uses its own StudentCore instead.
        /// </summary>
        TaskCore taskCore = new TaskCore();

        public TrainingExamineViewModel()
        {
            // Must run before either loader posts work, because CheckBeginInvokeOnUI uses the
            // dispatcher captured here; that is the dispatcher of the thread that builds this view
            // model, so construction belongs on the UI thread.
            DispatcherHelper.Initialize();

            // The TaskModel payload is ignored; any message on this token just reruns the teacher
            // loader.
            Messenger.Default.Register<DallaVel.Model.TaskModel>(this, "AddedExam", AddedExam);
            NullVisibility = Visibility.Collapsed;
            LoadingVisibility = Visibility.Visible;
            TeachingVisibility = Core.Globals.RoleType == (int)UserRoleEnum.Teacher ? Visibility.Visible : Visibility.Collapsed;
            // Replaces the collection created by the field initializer, so bindings are notified
            // through RaisePropertyChanged before any items are posted.
            TaskExamModels = new ObservableCollection<TaskExamModel>();
            // Teachers get every exam from TaskCore; every other role gets only the student's
            // course exams from StudentCore.
            if (Core.Globals.RoleType == (int)UserRoleEnum.Teacher)
            {
                InitExamTaskData();
            }
            else
            {
                InitStuExamTaskData();
            }
        }
        /// <summary>
        /// InitExamTaskData returns as soon as its task is queued, so the count checked below is
        /// the list as it stood before the reload's clear and adds run.
        /// </summary>
        private void AddedExam(DallaVel.Model.TaskModel obj)
        {
            try
            {
                InitExamTaskData();
                LoadingVisibility = Visibility.Collapsed;
                // A visible empty hint is switched off rather than left on; it is only turned on
                // when it was collapsed and the list is empty.
                if (NullVisibility == Visibility.Collapsed && TaskExamModels.Count <= 0)
                {
                    NullVisibility = Visibility.Visible;
                }
                else
                {
                    NullVisibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// 初始化考核任务数据
        /// </summary>
        private void InitExamTaskData()
        {
            try
            {
                // The fetch runs off the UI thread; only the collection and visibility changes are
                // marshalled back.
                Task.Factory.StartNew(() =>
                {
                    List<DallaVel.Model.TaskModel> models = taskCore.GetAllVirTaskExams();
                    // Dispatcher items of equal priority run in the order they are posted, so this
                    // clear runs before the adds queued after it.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (TaskExamModels != null && TaskExamModels.Count > 0)
                        {
                            TaskExamModels.Clear();
                        }
                    });
                    // Each model is posted as its own UI item, with a 20 ms pause between posts so
                    // the list fills in step by step; for example, 50 exams take at least about
                    // one second to appear.
                    foreach (DallaVel.Model.TaskModel model in models)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            var taskExamModel = ItemMapper.TaskModel2TaskExamModel(model);
                            TaskExamModels.Add(taskExamModel);
                            // The first item to arrive hides the loading hint, so the hint
                            // disappears as soon as there is anything to show.
                            if (LoadingVisibility == Visibility.Visible && TaskExamModels.Count >= 1)
                            {
                                LoadingVisibility = Visibility.Collapsed;
                            }
                        });
                        Thread.Sleep(20);
                    }
                    // Posted after all the adds, so it sees the final count; with zero models, the
                    // loading hint is swapped for the empty hint.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (NullVisibility == Visibility.Collapsed && TaskExamModels.Count <= 0)
                        {
                            LoadingVisibility = Visibility.Collapsed;
                            NullVisibility = Visibility.Visible;
                        }
                    });
                });
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 初始化考核任务数据
        /// </summary>
        private void InitStuExamTaskData()
        {
            // A new StudentCore is created on each call and is captured by the background task
            // below.
            StudentCore studentCore = new StudentCore();
            try
            {
                Task.Factory.StartNew(() =>
                {
                    List<DallaVel.Model.TaskModel> models = studentCore.GetCourseExam_Stu();
                    if (TaskExamModels != null && TaskExamModels.Count > 0)
                    {
                        TaskExamModels.Clear();
                    }
                    foreach (DallaVel.Model.TaskModel model in models)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            // Uses the same ItemMapper conversion as the teacher list, so both
                            // roles bind to TaskExamModel rows.
                            TaskExamModels.Add(ItemMapper.TaskModel2TaskExamModel(model));
                            if (LoadingVisibility == Visibility.Visible && TaskExamModels.Count >= 1)
                            {
                                LoadingVisibility = Visibility.Collapsed;
                            }
                        });
                        Thread.Sleep(20);
                    }
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (NullVisibility == Visibility.Collapsed && TaskExamModels.Count <= 0)
                        {
                            LoadingVisibility = Visibility.Collapsed;
                            NullVisibility = Visibility.Visible;
                        }
                    });
                });
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 新增考核命令
        /// </summary>
        private RelayCommand _addExamCommand;

        /// <summary>
        /// While no command has been set, each read of this getter builds a new RelayCommand. The
        /// command sends this view model under the token "ExamAdd".
        /// </summary>
        public RelayCommand AddExamCommand
        {
            get { return _addExamCommand ?? new RelayCommand(() =>
            {
                Messenger.Default.Send<object>(this, "ExamAdd");
            }); }
            set { _addExamCommand = value; }
        }

        private RelayCommand<TaskExamModel> _finishTaskCommand;
        /// <summary>
        /// 结束考核命令
        /// </summary>
        public RelayCommand<TaskExamModel> FinishTaskCommand
        {
            // Runs only after the user confirms. On a true result it sets the row's Status to
            // FINISH in place, so the row updates without a reload. On any other result it shows
            // an error and leaves the status unchanged.
            get { return _finishTaskCommand ?? new RelayCommand<TaskExamModel>((p) =>
            {
                if (JMessageBox.WarningDialog(true, "结束", "确认结束此考核吗？"))
                {
                    if (taskCore.FinishVirToolExam(p.Id) == true)
                    {
                        p.Status = (int)ExamStatusEnum.FINISH;
                    }
                    else
                    {
                        JMessageBox.Show(true, "更改考核状态失败。");
                    }
                }
            }); }
            set { _finishTaskCommand = value; }
        }
        private RelayCommand<TaskExamModel> _openTaskCommand;
        /// <summary>
        /// 启动考核任务
        /// </summary>
        public RelayCommand<TaskExamModel> OpenTaskCommand
        {
            // Starts Unity in Teaching mode for the given row; a null parameter does nothing.
            get { return _openTaskCommand ?? new RelayCommand<TaskExamModel>((p) =>
            {
                if (p != null)
                {
                    UnitySocketCenter.Instance.StartUnity(p, UnityModeEnum.Teaching);
                }
            }); }
            set { _openTaskCommand = value; }
        }
        private RelayCommand<TaskExamModel> _removeTaskCommand;
        /// <summary>
        /// 删除考核任务
        /// </summary>
        public RelayCommand<TaskExamModel> RemoveTaskCommand
        {
            get
            {
                // The server delete runs first, and the local row is removed only if it succeeds,
                // so a failed delete leaves the list as it was. Exceptions, including one from a
                // null parameter, are shown as a message box instead of propagating.
                return _removeTaskCommand ?? new RelayCommand<TaskExamModel>((p) =>
                {
                    try
                    {
                        if (JMessageBox.WarningDialog(true, "删除", "确认删除此考核任务吗？"))
                        {
                            if (taskCore.DelVirToolExam(p.Id) == false)
                            {
                                JMessageBox.Show(true, "删除失败。");
                                return;
                            }
                            // Matches by Id instead of by reference; if no row matches, null is
                            // passed and Remove returns false without changing the list.
                            TaskExamModels.Remove(TaskExamModels.FirstOrDefault(x => x.Id == p.Id));
                        }
                    }
                    catch (Exception e)
                    {
                        JMessageBox.Show(true, e.Message);
                    }
                });
            }
            set { _removeTaskCommand = value; }
        }
        private RelayCommand<TaskExamModel> _startTaskCommand;
        /// <summary>
        /// 启动考核任务
        /// </summary>
        public RelayCommand<TaskExamModel> StartTaskCommand
        {
            get
            {
                // Exams whose course has ended (IsEnd == 1) are blocked with a message. Any other
                // non-null row starts Unity in Exam mode, and a null parameter does nothing.
                return _startTaskCommand ?? new RelayCommand<TaskExamModel>((p) =>

                {
                    //考核所属课程已结束时，无作用点击动作
                    if (p != null && p.IsEnd == 1)
                    {
                        JMessageBox.Show(true, "考核所属课程已结束，无法开始考试。");
                        return;
                    }
                    if (p != null)
                    {
                        UnitySocketCenter.Instance.StartUnity(p, UnityModeEnum.Exam);
                    }
                });
            }
            set { _startTaskCommand = value; }
        }
        private RelayCommand<TaskExamModel> _viewScoreCommand;
        /// <summary>
        /// 浏览考核成绩命令
        /// </summary>
        public RelayCommand<TaskExamModel> ViewScoreCommand
        {
            get
            {
                // First sends the StudentRecord value on "ShowExamRecord", then a level-2
                // navigation entry whose Code is the exam Id, so the record view receives the
                // navigation after the switch message.
                return _viewScoreCommand ?? new RelayCommand<TaskExamModel>((p) =>
                {
                    Messenger.Default.Send((int)CourseDetailEnum.StudentRecord, "ShowExamRecord");
                    // The label is the title followed by the creation time as yyyy/MM/dd in
                    // brackets; a title of "Quiz" gives "Quiz[" + date + "]".
                    string name = p.Title + "[" + Convert.ToDateTime(p.CreationTime).ToString("yyyy/MM/dd") + "]";
                    Navigation navigation = new Navigation
                    {
                        Level = 2,
                        Code = p.Id.ToString(),
                        Name = name,
                        Type = (int)NavigationEnum.ExamRecord
                    };
                    Messenger.Default.Send(navigation, "NavigationControl");
                });
            }
            set { _viewScoreCommand = value; }
        }

    }
}
