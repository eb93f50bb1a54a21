/*
 * Loads the student's courses on a background task and adds them one at a time to HeaderModels,
 * which backs the course list. The loading and no-data indicators are switched on the UI thread as
 * rows arrive, or when none arrive. A fault in the task is logged and hides the loading indicator.
 * A dialog opened by AddCourseCommand appends a newly accepted course to the same collection
 * without reloading.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 学员课程集合页
    /// </summary>
    public class StuMyCoursesViewModel : ViewModelBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public StuMyCoursesViewModel()
        {
            // Captures the UI dispatcher before InitData runs, because its worker posts every UI
            // change through DispatcherHelper.
            DispatcherHelper.Initialize();
            //暂无数据
            NullVisibility = Visibility.Collapsed;
            //加载动画
            LoadingVisibility = Visibility.Visible;
            //获取数据
            InitData();
        }

        private ObservableCollection<CourseHeaderModel> headerModels = new ObservableCollection<CourseHeaderModel>();

        /// <summary>
        /// Body集合
        /// </summary>
        public ObservableCollection<CourseHeaderModel> HeaderModels
        {
            get { return headerModels; }
            set
            {
                headerModels = value;
                RaisePropertyChanged(() => HeaderModels);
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
        /// 暂无数据可见性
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

        private RelayCommand _addCourseCommand;

        /// <summary>
        /// 添加课程命令
        /// </summary>
        public RelayCommand AddCourseCommand
        {
            get
            {
                return _addCourseCommand
                    ?? (_addCourseCommand = new RelayCommand(() =>
                    {
                        // A new dialog is created on each run, and the handler is attached before
                        // ShowDialog, so it is in place for the whole time the modal dialog is
                        // open.
                        StuCourseAddView view = new StuCourseAddView();
                        view.accept += View_accept;
                        view.ShowDialog();
                    }));
            }
            set
            {
                _addCourseCommand = value;
            }
        }

        /// <summary>
        /// 日志
        /// </summary>
        private Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            //使用线程获取数据
            try
            {
                // The surrounding try only covers creating and starting the task; failures inside
                // it go to the OnlyOnFaulted continuation instead.
                Task.Factory.StartNew(() =>
                {
                    CourseCore core = new CourseCore();
                    var res = core.GetVirCourses();

                    // A null result ends the task before any UI callback is queued, so neither
                    // indicator changes.
                    if (res == null)
                    {
                        return;
                    }

                    // Courses are listed in ascending Id order, each added on the UI thread with a
                    // 20 ms pause between them so they appear one by one.
                    foreach (var item in res.OrderBy(x => x.Id))
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            //更新UI
                            HeaderModels.Add(ItemMapper.CourseHeader2CourseHeaderModel(item));

                            // The loading indicator hides as soon as the first course is shown.
                            if (LoadingVisibility == Visibility.Visible && HeaderModels.Count >= 1)
                            {
                                LoadingVisibility = Visibility.Collapsed;
                            }
                        });

                        Thread.Sleep(20);
                    }

                    // Queued after every add, so the count is final here; with zero courses the
                    // no-data hint replaces the loading indicator.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        //更新UI
                        if (NullVisibility == Visibility.Collapsed && HeaderModels.Count <= 0)
                        {
                            NullVisibility = Visibility.Visible;
                            LoadingVisibility = Visibility.Collapsed;
                        }
                    });
                }).ContinueWith(t =>
                {
                    // Logs the innermost exception's message, then hides the loading indicator
                    // through the dispatcher, since the continuation is not bound to the UI
                    // thread.
                    logger.Error(t.Exception.GetBaseException().Message);
                    DispatcherHelper.CheckBeginInvokeOnUI(() => LoadingVisibility = Visibility.Collapsed);
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// 添加课程事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void View_accept(object sender, EventArgs e)
        {
            // The dialog's Header supplies the new course, which is mapped the same way as loaded
            // courses and appended at the end, outside the Id order of the initial load.
            var res = ((StuCourseAddView)sender).Header;
            //刷新界面
            HeaderModels.Add(ItemMapper.CourseHeader2CourseHeaderModel(res));
        }
    }
}
