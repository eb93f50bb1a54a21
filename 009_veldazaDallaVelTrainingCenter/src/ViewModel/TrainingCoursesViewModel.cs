/*
 * Drives a course screen made of three parts: a course header, that course's ordered list of
 * course items, and the tasks under the selected item, with loading and empty markers for each
 * list. Course and task lists are fetched on background tasks and added to the bound collections
 * one UI-dispatcher callback at a time. A version counter for each list makes callbacks from a
 * superseded load do nothing. Course selection, course-item create/update/delete and task creation
 * arrive as MVVM Light messages registered in the constructor, while adding, publishing, updating,
 * switching course and showing records are handed off by sending messages out.
 * DispatcherHelper.Initialize in the constructor captures the current thread's dispatcher, so the
 * view model is expected to be created on the UI thread.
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
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class TrainingCoursesViewModel : ViewModelBase
    {
        /// <summary>
        /// The课程
        /// </summary>
        public CourseHeaderModel Cource
        {
            get { return cource; }
            // Raises a change notification on every assignment, even when the same instance is
            // assigned again.
            set { cource = value; RaisePropertyChanged(() => Cource); }
        }

        /// <summary>
        /// The课程项
        /// </summary>
        public CourseItemModel CourseItem
        {
            get { return courseItem; }
            set
            {
                // Assigning the same instance is a no-op, so no change notification fires.
                if (courseItem == value) return;
                courseItem = value;
                RaisePropertyChanged(() => CourseItem);
            }
        }

        /// <summary>
        /// The课程列表
        /// </summary>
        public ObservableCollection<CourseItemModel> CourseItems
        {
            get { return courseItems; }
            set
            {
                // Same reference check as CourseItem: reassigning the current collection raises
                // nothing.
                if (courseItems == value) return;
                courseItems = value;
                RaisePropertyChanged(() => CourseItems);
            }
        }

        /// <summary>
        /// The课程留白指示
        /// </summary>
        public Visibility CourseLoadingVisibility { get => courseLoadingVisibility; set { courseLoadingVisibility = value; RaisePropertyChanged(() => CourseLoadingVisibility); } }

        /// <summary>
        /// The题目留白指示
        /// </summary>
        public Visibility CourseNullVisibility { get => courseNullVisibility; set { courseNullVisibility = value; RaisePropertyChanged(() => CourseNullVisibility); } }

        /// <summary>
        /// The任务留白指示
        /// </summary>
        public Visibility LoadingVisibility
        {
            get { return loadingVisibility; }
            set
            {
                // Unlike CourseItem and CourseItems, this setter and the other Visibility and
                // index setters notify on every assignment, even with an unchanged value.
                loadingVisibility = value;
                RaisePropertyChanged(() => LoadingVisibility);
            }
        }

        /// <summary>
        /// The列表指示标识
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
        /// The顺序
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                RaisePropertyChanged(() => SelectedIndex);
            }
        }

        /// <summary>
        /// The任务项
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
        /// The侧边栏知识结构指示
        /// </summary>
        public Visibility TaskVisibility
        {
            get { return taskVisibility; }
            set
            {
                taskVisibility = value;
                RaisePropertyChanged(() => TaskVisibility);
            }
        }

        /// <summary>
        /// The Attr: EndTraining
        /// </summary>
        public Visibility CourseEndVisibility { get => courseEndVisibility; set { courseEndVisibility = value; RaisePropertyChanged(() => CourseEndVisibility); } }

        /// <summary>
        /// Shared course service used for fetching, creating, updating and deleting course items;
        /// background course loads call it from a worker thread.
        /// </summary>
        private CourseCore courseCore = new CourseCore();

        /// <summary>
        /// The task core
        /// </summary>
        private TaskCore taskCore = new TaskCore();

        /// <summary>
        /// The课程
        /// </summary>
        private CourseHeaderModel cource;

        /// <summary>
        /// The课程项
        /// </summary>
        private CourseItemModel courseItem = new CourseItemModel();

        /// <summary>
        /// The课程列表
        /// </summary>
        private ObservableCollection<CourseItemModel> courseItems = new ObservableCollection<CourseItemModel>();

        /// <summary>
        /// The课程留白指示
        /// </summary>
        private Visibility courseLoadingVisibility;

        /// <summary>
        /// The题目留白指示
        /// </summary>
        private Visibility courseNullVisibility;

        /// <summary>
        /// The任务留白指示
        /// </summary>
        private Visibility loadingVisibility;

        /// <summary>
        /// logger
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The列表指示标识
        /// </summary>
        private Visibility nullVisibility;

        /// <summary>
        /// The顺序
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// The任务项
        /// </summary>
        private ObservableCollection<TaskItemModel> taskItemModels = new ObservableCollection<TaskItemModel>();

        /// <summary>
        /// The侧边栏知识结构指示
        /// </summary>
        private Visibility taskVisibility;
        /// <summary>
        /// Backs CourseEndVisibility: Visible when the current course's IsEnd is nonzero, Collapsed
        /// otherwise.
        /// </summary>
        private Visibility courseEndVisibility;

        /// <summary>
        /// The task load version
        /// </summary>
        private int taskLoadVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrainingCoursesViewModel" /> class.
        /// </summary>
        public TrainingCoursesViewModel()
        {
            // Any failure during registration or the initial load is only logged, so messages may
            // stay registered while the course is never loaded.
            try
            {
                // Register
                Messenger.Default.Register<CourseHeaderModel>(this, "SelectedCourse", SelectedCourse);
                // These three tokens are how other parts of the app feed this view model: a chosen
                // course, the parameters of a task to create, and a course item to add, rename or
                // delete.
                Messenger.Default.Register<CreateVirTaskParam>(this, "AddedTask", AddedTask);
                Messenger.Default.Register<CourseItemModel>(this, "UpdateCourse", UpdateCourse);

                // Initializing threads
                DispatcherHelper.Initialize();

                // Initialize
                Cource = new CourseHeaderModel();
                CourseItems = new ObservableCollection<CourseItemModel>();
                CourseEndVisibility = Visibility.Collapsed;

                //对默认加载课程项
                if (Globals.LoginUser.CourseId >= 1)
                {
                    // A saved course id of 1 or more is copied from the login user into the
                    // header, and its items are loaded immediately.
                    Cource.Id = Globals.LoginUser.CourseId;
                    Cource.Title = Globals.LoginUser.CourseName;
                    Cource.IsEnd = Globals.LoginUser.CourseEnd;
                    // An IsEnd of 0 hides the course-ended marker; any other value shows it.
                    CourseEndVisibility = Globals.LoginUser.CourseEnd == 0 ? Visibility.Collapsed : Visibility.Visible;
                    RefreshItems();
                }
                else
                {
                    // With no saved course (id below 1), sends this view model with the
                    // ChoiceCourse token instead of loading anything.
                    Messenger.Default.Send<object>(this, "ChoiceCourse");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Gets the添加项命令
        /// </summary>
        public RelayCommand AddItemCommand
        {
            get
            {
                // With no command assigned through the setter, each read builds a new command that
                // is not stored; a command assigned through the setter is returned as is. The
                // other commands below follow the same pattern.
                if (_addItemCommand == null)
                {
                    return new RelayCommand(() =>
                    {
                        // Adding an item needs a selected course: a null header or an Id of 0
                        // shows a prompt instead of sending AddItem.
                        if (Cource == null || Cource.Id == 0)
                        {
                            JMessageBox.Show(true, "请先选择课程。");
                        }
                        else Messenger.Default.Send<object>(this, "AddItem");
                    });
                }

                return _addItemCommand;
            }
            set { _addItemCommand = value; }
        }

        /// <summary>
        /// The _add item command
        /// </summary>
        private RelayCommand _addItemCommand;

        /// <summary>
        /// Gets the添加知识点命令
        /// </summary>
        public RelayCommand AddTaskCommand
        {
            get
            {
                if (_addTaskCommand == null)
                {
                    return new RelayCommand(() =>
                    {
                        // Same course check as AddItemCommand, then sends the AddTask token.
                        if (Cource == null || Cource.Id == 0)
                        {
                            JMessageBox.Show(true, "请先选择课程。");
                        }
                        else Messenger.Default.Send<object>(this, "AddTask");
                    });
                }

                return _addTaskCommand;
            }
            set { _addTaskCommand = value; }
        }

        /// <summary>
        /// The _add task command
        /// </summary>
        private RelayCommand _addTaskCommand;

        /// <summary>
        /// Gets the 结束实训命令模型  Finishs the 任务命令
        /// </summary>
        /// <value>
        /// The 结束实训命令模型  Finishs the 任务命令.
        /// </value>
        public RelayCommand<TaskItemModel> FinishTaskCommand
        {
            get
            {
                if (_finishTaskCommand == null)
                {
                    return new RelayCommand<TaskItemModel>(p =>
                    {
                        try
                        {
                            // Only after the user confirms does it ask the task service to finish
                            // the exercise with this task's Id.
                            if (JMessageBox.WarningDialog(true, "结束", "确认结束此练习吗？", null))
                            {
                                if (taskCore.FinishVirToolExercise(p.Id))
                                {
                                    // On success the status is set to 2 on the existing item in
                                    // place, without reloading the list.
                                    p.Status = 2;
                                }
                                else
                                {
                                    JMessageBox.Show(true, "更改任务状态失败。");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Service exceptions are shown to the user rather than logged.
                            JMessageBox.Show(true, ex.Message);
                        }
                    });
                }

                return _finishTaskCommand;
            }
            set { _finishTaskCommand = value; }
        }

        /// <summary>
        /// The _finish task command
        /// </summary>
        private RelayCommand<TaskItemModel> _finishTaskCommand;

        /// <summary>
        /// Gets the 开始实训命令
        /// </summary>
        /// <value>
        /// The 开始实训命令.
        /// </value>
        public RelayCommand<TaskItemModel> OpenTaskCommand
        {
            get
            {
                if (_openTaskCommand == null)
                {
                    return new RelayCommand<TaskItemModel>(p =>
                    {
                        // A null parameter is ignored; otherwise the task is passed to
                        // UnitySocketCenter.Instance.StartUnity in teaching mode.
                        if (p != null) UnitySocketCenter.Instance.StartUnity(p, UnityModeEnum.Teaching);
                    });
                }

                return _openTaskCommand;
            }
            set { _openTaskCommand = value; }
        }

        /// <summary>
        /// The _open task command
        /// </summary>
        private RelayCommand<TaskItemModel> _openTaskCommand;

        /// <summary>
        /// Gets the发布任务命令
        /// </summary>
        public RelayCommand<TaskItemModel> PublishTaskCommand
        {
            get
            {
                if (_publishTaskCommand == null)
                {
                    return new RelayCommand<TaskItemModel>(param =>
                    {
                        try
                        {
                            // The ended-course check runs before the null check, so an ended
                            // course shows its message even when no task is passed.
                            if (Cource.IsEnd != 0)
                            {
                                JMessageBox.Show(true, "当前课程已结束，无法再发布练习。");
                                return;
                            }

                            if (param == null) return;
                            // Publishing itself happens wherever the PublishTask token is handled;
                            // this only forwards the task.
                            Messenger.Default.Send(param, "PublishTask");
                        }
                        catch (Exception ex)
                        {
                            // Errors here are both logged and reported to the user with a generic
                            // failure message.
                            logger.Error("发布练习异常：" + ex.Message);
                            JMessageBox.Show(true, "练习发布失败。");
                        }
                    });
                }

                return _publishTaskCommand;
            }
            set { _publishTaskCommand = value; }
        }

        /// <summary>
        /// The _publish task command
        /// </summary>
        private RelayCommand<TaskItemModel> _publishTaskCommand;

        /// <summary>
        /// Gets the RemoveTaskCommand
        /// </summary>
        public RelayCommand<TaskItemModel> RemoveTaskCommand
        {
            get
            {
                if (_removeTaskCommand == null)
                {
                    return new RelayCommand<TaskItemModel>(p =>
                    {
                        try
                        {
                            // A task with Status 1 cannot be deleted: the user is told and nothing
                            // is sent to the service.
                            if (p.Status == 1)
                            {
                                JMessageBox.Show(true, "该任务进行中，不可删除？");
                                return;
                            }

                            if (JMessageBox.WarningDialog(true, "删除", "确认删除此任务吗？", null))
                            {
                                // The list changes only after the service reports a successful
                                // delete.
                                if (!taskCore.DeleteVirTask(p.Id))
                                {
                                    JMessageBox.Show(true, "删除失败。");
                                }
                                else
                                {
                                    // Removes the list entry that matches by Id rather than by
                                    // reference; if none matches, Remove gets null and the list is
                                    // unchanged.
                                    TaskItemModels.Remove(TaskItemModels.FirstOrDefault(x => x.Id == p.Id));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            JMessageBox.Show(true, ex.Message);
                        }
                    });
                }

                return _removeTaskCommand;
            }
            set { _removeTaskCommand = value; }
        }

        /// <summary>
        /// The _remove task command
        /// </summary>
        private RelayCommand<TaskItemModel> _removeTaskCommand;

        /// <summary>
        /// Gets the展示值命令
        /// </summary>
        public RelayCommand<CourseItemModel> ShowItemCommand
        {
            get
            {
                if (_showItemCommand == null)
                {
                    return new RelayCommand<CourseItemModel>(p =>
                    {
                        // The selection is stored before validation, so a null or Id 0 item still
                        // replaces CourseItem but loads no tasks.
                        CourseItem = p;
                        if (CourseItem == null || CourseItem.Id == 0) return;
                        // Shows the task sidebar that RefreshItems hides, then starts an
                        // asynchronous task load for this item.
                        TaskVisibility = Visibility.Visible;
                        GetTaskItems();
                    });
                }

                return _showItemCommand;
            }
            set { _showItemCommand = value; }
        }

        /// <summary>
        /// The _show item command
        /// </summary>
        private RelayCommand<CourseItemModel> _showItemCommand;

        /// <summary>
        /// Gets the SwitchCourseCommand
        /// </summary>
        public RelayCommand SwitchCourseCommand
        {
            get
            {
                if (_switchCourseCommand == null)
                {
                    return new RelayCommand(() =>
                    {
                        // Asks for a course choice with the same token the constructor sends when
                        // no course was saved.
                        Messenger.Default.Send<object>(this, "ChoiceCourse");
                    });
                }

                return _switchCourseCommand;
            }
            set { _switchCourseCommand = value; }
        }

        /// <summary>
        /// The _switch course command
        /// </summary>
        private RelayCommand _switchCourseCommand;

        /// <summary>
        /// Gets the更新项命令
        /// </summary>
        public RelayCommand UpdateItemCommand
        {
            get
            {
                if (_updateItemCommand == null)
                {
                    return new RelayCommand(() =>
                    {
                        // Needs a selected course item with a nonzero Id; that item is sent with
                        // the UpdateItem token for handling elsewhere.
                        if (CourseItem == null || CourseItem.Id == 0) return;
                        Messenger.Default.Send(CourseItem, "UpdateItem");
                    });
                }

                return _updateItemCommand;
            }
            set { _updateItemCommand = value; }
        }

        /// <summary>
        /// The _update item command
        /// </summary>
        private RelayCommand _updateItemCommand;

        /// <summary>
        /// Gets the查看得分
        /// </summary>
        public RelayCommand<TaskItemModel> ViewScoreCommand
        {
            get
            {
                if (_viewScoreCommand == null)
                {
                    return new RelayCommand<TaskItemModel>(p =>
                    {
                        try
                        {
                            // Sends 2 with the ShowRecord token before the navigation message.
                            Messenger.Default.Send(2, "ShowRecord");
                            // Builds a label from the title and the creation date in yyyy/MM/dd
                            // form, e.g. a task titled Lab gives Lab[yyyy/MM/dd] with the date
                            // filled in. A creation time that Convert.ToDateTime rejects throws,
                            // and the error is shown as a message.
                            var code = $"{p.Title}[{Convert.ToDateTime(p.CreationTime):yyyy/MM/dd}]";
                            // The navigation entry carries the task Id as its code and the label
                            // as its name.
                            var nav = new Navigation
                            {
                                Level = 2,
                                Code = p.Id.ToString(),
                                Name = code,
                                Type = 1
                            };

                            Messenger.Default.Send<Navigation>(nav, "NavigationControl");
                        }
                        catch (Exception ex)
                        {
                            JMessageBox.Show(true, ex.Message);
                        }
                    });
                }

                return _viewScoreCommand;
            }
            set
            {
                _viewScoreCommand = value;
            }
        }

        /// <summary>
        /// The _view score command
        /// </summary>
        private RelayCommand<TaskItemModel> _viewScoreCommand;

        /// <summary>
        /// 选择课程后处理
        /// </summary>
        /// <param name="model"></param>
        private void SelectedCourse(CourseHeaderModel model)
        {
            // Ignores a selection with Id 0. The existing Cource instance is updated field by
            // field rather than replaced.
            if (model.Id == 0) return;
            Cource.Id = model.Id;
            Cource.Title = model.Title;
            Cource.IsEnd = model.IsEnd;
            CourseEndVisibility = model.IsEnd == 0 ? Visibility.Collapsed : Visibility.Visible;
            // Clears the item selection, so the previous course's item is not used for new tasks
            // or updates.
            CourseItem = new CourseItemModel();
            // Bumping the task version makes task-load callbacks still queued for the previous
            // item return early, so they cannot refill the list cleared next.
            taskLoadVersion++;
            TaskItemModels.Clear();
            // Reloads the item list for the new course id; RefreshItems also hides the task
            // sidebar.
            RefreshItems();
        }

        /// <summary>
        /// 获取任务项
        /// </summary>
        private void GetTaskItems()
        {
            try
            {
                // Each call takes a new version, and every UI callback below compares it with
                // taskLoadVersion, doing nothing once a later load or a course change has bumped
                // it. Example: loads 5 and then 6 start; callbacks from load 5 see 6 and return.
                int version = ++taskLoadVersion;
                Task.Factory.StartNew(() =>
                {
                    // Uses its own TaskCore instance on the worker thread instead of the shared
                    // field the commands use.
                    TaskCore taskCore = new TaskCore();
                    // CourseItem is read when the worker runs, not when GetTaskItems was called,
                    // so a selection change in between loads the newer item's tasks.
                    int id = CourseItem.Id;
                    // A null result is treated as an empty list, which ends with the empty marker
                    // shown.
                    List<TaskModel> tasks = taskCore.GetVirTaskExcs(id.ToString()) ?? new List<TaskModel>();

                    // This first queued callback clears the old tasks and shows the loading marker
                    // before any item is added, because callbacks posted from the worker run in
                    // the order they were queued.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (version != taskLoadVersion) return;
                        LoadingVisibility = Visibility.Visible;
                        NullVisibility = Visibility.Collapsed;
                        // Tasks
                        if (TaskItemModels != null && TaskItemModels.Count > 0)
                        {
                            TaskItemModels.Clear();
                        }
                    });

                    foreach (var item in tasks)
                    {
                        // Each task is mapped and added in its own UI callback, and the worker
                        // sleeps 20 ms between them so items appear one by one; 50 tasks take
                        // about one second.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            if (version != taskLoadVersion) return;
                            TaskItemModels.Add(ItemMapper.TaskModel2TaskItemModel(item));
                            // The loading marker is hidden as soon as the first item is in the
                            // list.
                            if (LoadingVisibility == Visibility.Visible && TaskItemModels.Count >= 1)
                                LoadingVisibility = Visibility.Collapsed;
                        });
                        Thread.Sleep(20);
                    }

                    // Runs after all add callbacks; with no tasks, it swaps the loading marker for
                    // the empty marker.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (version != taskLoadVersion) return;
                        if (TaskItemModels.Count <= 0)
                        {
                            LoadingVisibility = Visibility.Collapsed;
                            NullVisibility = Visibility.Visible;
                        }
                    });
                }).ContinueWith(t => DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // Runs only if the worker threw, e.g. from the service call. For a current
                    // load it clears the list, hides the loading marker and shows the innermost
                    // exception's message.
                    if (version != taskLoadVersion) return;
                    TaskItemModels.Clear();
                    LoadingVisibility = Visibility.Collapsed;
                    JMessageBox.Show(true, t.Exception.GetBaseException().Message);
                }), TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                // Only catches exceptions raised while starting the task; exceptions inside the
                // worker go to the continuation above.
                JMessageBox.Show(true, ex.Message);
            }
        }

        /// <summary>
        /// 刷新课程
        /// </summary>
        private int courseLoadVersion;
        /// <summary>
        /// Reloads the selected course's item list in the background. Like GetTaskItems, it uses a
        /// version counter, here courseLoadVersion, so callbacks from an older load return early
        /// once a newer one has started.
        /// </summary>
        private void RefreshItems()
        {
            int version = ++courseLoadVersion;
            // Shows the loading marker and hides both the empty marker and the task sidebar before
            // fetching, so no task panel stays open while the list is rebuilt.
            CourseLoadingVisibility = Visibility.Visible;
            CourseNullVisibility = Visibility.Collapsed;
            TaskVisibility = Visibility.Collapsed;

            try
            {
                // Cource.Id is read on the worker thread when the fetch runs, not when
                // RefreshItems is called.
                Task.Factory.StartNew(() =>
                {
                    // A null result empties the list and shows the empty marker.
                    var courseItems = courseCore.GetVirCourseProject(Cource.Id);
                    if (courseItems != null)
                    {
                        // This first callback clears the old items before any new item's callback
                        // is queued.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            // Course items
                            if (version != courseLoadVersion) return;
                            if (CourseItems != null && CourseItems.Count > 0)
                            {
                                CourseItems.Clear();
                            }
                        });

                        // Items are added in ascending Order, e.g. orders 3, 1, 2 arrive and are
                        // listed as 1, 2, 3. Each is copied into a new CourseItemModel with only
                        // Id, Order and Name.
                        foreach (var item in courseItems.OrderBy(x => x.Order))
                        {
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                if (version != courseLoadVersion) return;
                                var courseItemModel = new CourseItemModel();
                                courseItemModel.Id = item.Id;
                                courseItemModel.Order = item.Order;
                                courseItemModel.Name = item.Name;
                                CourseItems.Add(courseItemModel);
                                if (CourseLoadingVisibility == Visibility.Visible && CourseItems.Count >= 1)
                                    CourseLoadingVisibility = Visibility.Collapsed;
                            });
                            // Pauses 20 ms per item so additions reach the UI one at a time.
                            Thread.Sleep(20);
                        }

                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            // When a current load ends with no items, the empty marker replaces
                            // the loading marker.
                            if (version == courseLoadVersion && CourseItems.Count <= 0)
                            {
                                CourseNullVisibility = Visibility.Visible;
                                CourseLoadingVisibility = Visibility.Collapsed;
                            }
                        });
                    }
                    else
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            if (version != courseLoadVersion) return;
                            CourseItems.Clear();
                            CourseNullVisibility = Visibility.Visible;
                            CourseLoadingVisibility = Visibility.Collapsed;
                        });
                    }
                }).ContinueWith(t => DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // Unlike the task-load continuation, this one does not check the version: it
                    // logs and hides the loading marker for any faulted load.
                    logger.Error(t.Exception.GetBaseException().Message);
                    CourseLoadingVisibility = Visibility.Collapsed;
                }), TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                // Only catches exceptions raised while starting the background task.
                logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// 添加或更新课程项
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateCourse(CourseItemModel obj)
        {
            // Dispatches on obj.Id: 0 creates a new item, the selected item's Id updates it, and
            // -1 deletes the selected item; any other Id is ignored. Because 0 is tested first, an
            // obj with Id 0 always creates, even when nothing is selected.
            if (obj == null) return;
            if (obj.Id == 0)
            {
                //添加
                CreateOrUpdateVirCourseProjectPost param = new CreateOrUpdateVirCourseProjectPost();
                param.Id = obj.Id;
                param.Name = obj.Name;
                // The new item is created under the current course and the login user's customer
                // id.
                param.CourseId = Cource.Id;
                param.CustomerId = Globals.LoginUser.CustomerId;

                try
                {
                    var result = courseCore.CreateOrUpdateVirCourseProject(param);
                    // A returned Id of 0 is treated as a failed create.
                    if (result.Id == 0)
                    {
                        JMessageBox.Show(true, "添加失败。");
                        return;
                    }

                    // The server's Id and Order are copied into obj before it is appended, so it
                    // ends up last in the list whatever Order was returned.
                    obj.Id = result.Id;
                    obj.Order = result.Order;
                    CourseItems.Add(obj);
                }
                catch (Exception ex)
                {
                    JMessageBox.Show(true, ex.Message);
                }
            }
            else if (obj.Id == CourseItem.Id)
            {
                //更新
                CreateOrUpdateVirCourseProjectPost param = new CreateOrUpdateVirCourseProjectPost();
                param.Id = obj.Id;
                param.Name = obj.Name;
                param.CourseId = Cource.Id;
                param.CustomerId = Globals.LoginUser.CustomerId;

                try
                {
                    // Only the returned Name is copied back, and onto the selected CourseItem
                    // rather than onto obj.
                    var result = courseCore.CreateOrUpdateVirCourseProject(param);
                    CourseItem.Name = result.Name;
                }
                catch (Exception ex)
                {
                    JMessageBox.Show(true, ex.Message);
                }
            }
            else if (obj.Id == -1)
            {
                //删除
                try
                {
                    // Deletion is refused while the loaded task list is non-empty; that list holds
                    // the tasks of the item last shown.
                    if (TaskItemModels.Any())
                    {
                        JMessageBox.Show(true, "课程项下有任务存在，不可删除。");
                        return;
                    }
                    // The item deleted is the selected CourseItem; obj only signals that a delete
                    // is wanted.
                    if (CourseItem == null || CourseItem.Id == 0) return;
                    // The list changes only when the service reports success.
                    if (!courseCore.DeleteVirCourseProject(CourseItem.Id))
                    {
                        JMessageBox.Show(true, "删除失败。");
                    }
                    else
                    {
                        //删除功能
                        if (CourseItems.Count == 1)
                        {
                            // When the only item is deleted, the selection is reset and the list
                            // emptied, with no reordering needed.
                            CourseItem = new CourseItemModel();
                            CourseItems.Clear();
                            return;
                        }

                        //删除课程
                        int index = CourseItems.IndexOf(CourseItem);
                        // Picks the next selection before removal: the first item, or the second
                        // when the deleted item is first. Example: deleting B from A, B, C selects
                        // A; deleting A selects B. Tasks for the new selection are not loaded
                        // here.
                        if (index != 0) CourseItem = CourseItems[0];
                        else CourseItem = CourseItems[1];
                        // Removes the deleted item at its old index; the new selection sits at a
                        // different index, so it stays in the list.
                        CourseItems.RemoveAt(index);

                        //重新排序  
                        foreach (CourseItemModel item in CourseItems)
                        {
                            int itemindex = CourseItems.IndexOf(item);
                            // Renumbers Order as 1..n by list position; after B is deleted from
                            // A(1), B(2), C(3), the list is A(1), C(2).
                            item.Order = itemindex + 1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    JMessageBox.Show(true, ex.Message);
                }
            }
        }

        /// <summary>
        /// 添加虚拟化任务
        /// </summary>
        private void AddedTask(CreateVirTaskParam taskParam)
        {
            try
            {
                // The new task is attached to the current course and the selected course item,
                // overwriting whatever ids the message carried.
                taskParam.CourseId = Cource.Id;
                taskParam.ProjectId = CourseItem.Id;
                var dd = taskCore.CreateVirTask(taskParam);
                // A null result from CreateVirTask ends silently, with no message and no reload.
                if (dd == null)
                {
                    return;
                }
                LoadingVisibility = Visibility.Collapsed;
                // Reloads the task list so the new task appears; GetTaskItems shows the loading
                // marker again in its first callback.
                GetTaskItems();
            }
            catch (Exception ex)
            {
                // Failures are logged with their detail but shown to the user only as a generic
                // message.
                logger.Error("任务添加失败，" + ex.Message);
                JMessageBox.Show(false, "任务添加失败。");
            }
        }
    }
}
