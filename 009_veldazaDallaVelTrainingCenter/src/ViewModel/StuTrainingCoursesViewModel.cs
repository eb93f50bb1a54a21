/*
 * Lists the practice tasks of the student's current course and lets the student start a task,
 * switch course or open a task's score records. The course comes from the login user at
 * construction or from a "StuSelectedCourse" message. Without one, the constructor asks for the
 * course list instead. GetTaskItems fetches tasks on a worker and fills TaskItemModels through the
 * UI dispatcher, with an atomically incremented version counter letting only the latest request
 * change the list. Other screens are reached through Messenger tokens rather than direct
 * references.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 学员练习清单页
    /// </summary>
    public class StuTrainingCoursesViewModel : ViewModelBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public StuTrainingCoursesViewModel()
        {
            DispatcherHelper.Initialize();

            // Registration comes before the constructor's own request below, so this instance is
            // already listening when a selection is broadcast.
            Messenger.Default.Register<CourseHeaderModel>(this, "StuSelectedCourse", StuSelectedCourse);

            // A course id of 1 or more loads that course, including its end flag; otherwise this
            // view model is sent on "StuChoiceCourse" to ask for a course to be chosen.
            if (Globals.LoginUser.CourseId >= 1)
            {
                Cource.Id = Globals.LoginUser.CourseId;
                Cource.Title = Globals.LoginUser.CourseName;
                Cource.IsEnd = Globals.LoginUser.CourseEnd;

                //通过课程Id获取任务清单
                GetTaskItems();
            }
            else
            {
                //显示课程列表清单
                Messenger.Default.Send<object>(this, "StuChoiceCourse");
            }
        }

        /// <summary>
        /// Created at declaration, so the constructor and the selection handler can set its fields
        /// directly.
        /// </summary>
        private CourseHeaderModel cource = new CourseHeaderModel();

        /// <summary>
        /// 课程
        /// </summary>
        public CourseHeaderModel Cource
        {
            get { return cource; }
            set
            {
                cource = value;
                RaisePropertyChanged(() => Cource);
            }
        }

        private Visibility loadingVisibility;

        /// <summary>
        /// 加载动画可见性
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
        /// 暂无数据提示可见性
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

        private ObservableCollection<TaskItemModel> taskItemModels = new ObservableCollection<TaskItemModel>();

        /// <summary>
        /// 任务任务清单
        /// </summary>
        public ObservableCollection<TaskItemModel> TaskItemModels
        {
            get { return taskItemModels; }
            set
            {
                taskItemModels = value;
                RaisePropertyChanged(() => TaskItemModels);
            }
        }

        /// <summary>
        /// Shared between the UI thread and workers; it is read only through Thread.VolatileRead
        /// and changed only through Interlocked.Increment.
        /// </summary>
        private int loadVersion;

        /// <summary>
        /// 请求课程任务清单
        /// </summary>
        private void GetTaskItems()
        {
            //使用线程请求数据
            try
            {
                // The version is taken on the calling thread before the worker starts. If a second
                // call raises it from 1 to 2, every later check in the first request's callbacks
                // fails.
                int version = Interlocked.Increment(ref loadVersion);
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                    StudentCore core = new StudentCore();
                    // The fetch runs on the worker, so the UI thread stays responsive while the
                    // request is under way.
                    var taskModels = core.GetCourseExercise_Stu(Cource.Id.ToString());

                    //清空列表
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Stale requests leave the list alone; the current request shows the
                        // loading indicator and empties the list before its items are added.
                        if (version != Thread.VolatileRead(ref loadVersion)) return;
                        NullVisibility = Visibility.Collapsed;
                        LoadingVisibility = Visibility.Visible;
                        if (TaskItemModels != null && TaskItemModels.Count > 0)
                        {
                            TaskItemModels.Clear();
                        }
                    });

                    // The loop itself does not check the version, so a stale request still
                    // iterates and pauses 20 ms per item while each of its callbacks returns
                    // without adding anything. A null result throws here and is handled by the
                    // catch below.
                    foreach (var item in taskModels)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            if (version != Thread.VolatileRead(ref loadVersion)) return;
                            //更新UI
                            TaskItemModels.Add(ItemMapper.TaskModel2TaskItemModel(item));

                            // The loading indicator hides as soon as the first task row is shown.
                            if (LoadingVisibility == Visibility.Visible && TaskItemModels.Count >= 1)
                            {
                                LoadingVisibility = Visibility.Collapsed;
                            }
                        });

                        Thread.Sleep(20);
                    }

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Queued after all row callbacks of this request; an empty result swaps
                        // the loading indicator for the no-data hint.
                        if (version != Thread.VolatileRead(ref loadVersion)) return;
                        //暂无数据
                        if (TaskItemModels.Count <= 0)
                        {
                            NullVisibility = Visibility.Visible;
                            LoadingVisibility = Visibility.Collapsed;
                        }
                    });
                    }
                    catch (Exception ex)
                    {
                        // Errors raised on the worker, such as from the fetch, are shown on the UI
                        // thread only if this request is still current, and the loading indicator
                        // is hidden.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            if (version != Thread.VolatileRead(ref loadVersion)) return;
                            LoadingVisibility = Visibility.Collapsed;
                            JMessageBox.Show(true, ex.Message);
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                // Reached only if creating or starting the task fails, not for errors inside the
                // worker.
                JMessageBox.Show(true, ex.Message);
            }
        }

        /// <summary>
        /// 课程绑定事件
        /// </summary>
        /// <param name="model"></param>
        private void StuSelectedCourse(CourseHeaderModel model)
        {
            // An Id of 0 is ignored, leaving the current course and its list unchanged.
            if (model.Id == 0)
            {
                return;
            }

            Cource.Id = model.Id;
            Cource.Title = model.Title;
            Cource.IsEnd = model.IsEnd;

            // The indicators are set at once, so the switch shows loading before the worker's
            // first callback runs.
            NullVisibility = Visibility.Collapsed;
            LoadingVisibility = Visibility.Visible;
            //通过课程Id获取任务清单
            GetTaskItems();
        }

        private RelayCommand<TaskItemModel> _startTaskCommand;

        /// <summary>
        /// 开始任务练习
        /// </summary>
        public RelayCommand<TaskItemModel> StartTaskCommand
        {
            get
            {
                return _startTaskCommand
                    ?? (_startTaskCommand = new RelayCommand<TaskItemModel>(p =>
                    {
                        // Any nonzero IsEnd blocks practice with a message, whatever task was
                        // chosen.
                        if (Cource.IsEnd != 0)
                        {
                            JMessageBox.Show(true, "当前课程已结束，无法开始练习。");
                            return;
                        }
                        if (p != null)
                        {
                            // A null task is ignored; otherwise the task is passed to the Unity
                            // connection in practice mode.
                            UnitySocketCenter.Instance.StartUnity(p, UnityModeEnum.Practice);
                        }
                    }));
            }
            set
            {
                _startTaskCommand = value;
            }
        }

        private RelayCommand _switchCourseCommand;

        /// <summary>
        /// 切换课程命令
        /// </summary>
        public RelayCommand SwitchCourseCommand
        {
            get
            {
                return _switchCourseCommand
                    ?? (_switchCourseCommand = new RelayCommand(() =>
                    {
                        //显示课程列表清单
                        Messenger.Default.Send<object>(this, "StuChoiceCourse");
                    }));
            }
            set
            {
                _switchCourseCommand = value;
            }
        }

        private RelayCommand<TaskItemModel> _viewScoreCommand;

        /// <summary>
        /// 查看任务成绩记录
        /// </summary>
        public RelayCommand<TaskItemModel> ViewScoreCommand
        {
            get
            {
                return _viewScoreCommand
                    ?? (_viewScoreCommand = new RelayCommand<TaskItemModel>(p =>
                    {
                        try
                        {
                            // The int 2 goes out on "ShowStuRecord" before the Navigation message,
                            // so receivers get the switch first.
                            Messenger.Default.Send<int>(2, "ShowStuRecord");
                            // The name is the task title followed by its creation date in
                            // brackets, so a task titled Welding becomes Welding[yyyy/MM/dd] with
                            // that date filled in. A CreationTime that cannot convert to a date
                            // throws, and the catch shows its message.
                            string navName = p.Title + "[" + (System.Convert.ToDateTime(p.CreationTime).ToString("yyyy/MM/dd")) + "]";
                            Navigation navigation = new Navigation()
                            {
                                Level = 2,
                                Code = p.Id.ToString(),
                                Name = navName,
                                Type = 1
                            };
                            Messenger.Default.Send<Navigation>(navigation, "NavigationControl");
                        }
                        catch (Exception ex)
                        {
                            JMessageBox.Show(true, ex.Message);
                        }
                    }));
            }
            set
            {
                _viewScoreCommand = value;
            }
        }
    }
}
