/*
 * Backs a dialog that lists the training tools downloaded to this machine and, once one is picked,
 * reads that tool's tasks from the TaskSetting.xml in the first subfolder of its download folder.
 * The confirm command either sends the checked tasks grouped by type or, in exam mode, goes
 * through AddExam. AddExam asks for a name and course, looks through every project of that course
 * for the matching task, creates the exam on the server and announces it. NullVisibility and
 * NullTips together carry the hint shown while the task list is empty, and TaskOrExam must be set
 * before confirming.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Core.Download;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;
using veldaza.DallaVel.TrainingCenter.View.StudyCenter.TraningExamine;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// The tasks of a downloaded training tool (its TaskSetting.xml) to add. As a task dialog
    /// (TaskOrExam 0) the checked tasks go to the chosen course project as "AddedTask", one
    /// message per task type; as an exam dialog (TaskOrExam 1) the first checked task becomes an
    /// exam of the course named in CoursesAddExamNameView, on that course's task of the same tool
    /// task, and goes out as "AddedExam". Setting IsEnabled to false closes the dialog.
    /// </summary>
    public class CoursesAddTaskViewModel : ViewModelBase
    {
        private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Filled once in the constructor from TaskManager's completed tools and not refreshed
        /// while the dialog is open.
        /// </summary>
        private ObservableCollection<UserVbDes> tools = new ObservableCollection<UserVbDes>();
        private ObservableCollection<TaskItemModel> taskItemModels = new ObservableCollection<TaskItemModel>();
        private UserVbDes tool;
        private bool isEnabled = true;
        private Visibility nullVisibility;
        private string nullTips;
        private RelayCommand<UserVbDes> _selectedToolCommand;
        private RelayCommand _comfirmCommand;
        private RelayCommand _cancelCommand;

        public CoursesAddTaskViewModel()
        {
            // Before any tool is chosen, the task list is empty, so the hint starts visible; its
            // text depends on whether anything is downloaded at all.
            foreach (UserVbDes vb in TaskManager.Instance.GetCompletedUserVbDes())
                Tools.Add(vb);
            NullVisibility = Visibility.Visible;
            NullTips = Tools.Count == 0 ? "请先在教具商城下载教具。" : "请选择教具。";
        }

        /// <summary>0: add tasks to the course project; 1: set an exam.</summary>
        public byte TaskOrExam { get; set; }

        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; RaisePropertyChanged(() => IsEnabled); } }

        /// <summary>The downloaded training tools.</summary>
        public ObservableCollection<UserVbDes> Tools { get { return tools; } set { tools = value; RaisePropertyChanged(() => Tools); } }

        public UserVbDes Tool { get { return tool; } set { tool = value; RaisePropertyChanged(() => Tool); } }

        /// <summary>The chosen tool's tasks.</summary>
        public ObservableCollection<TaskItemModel> TaskItemModels { get { return taskItemModels; } set { taskItemModels = value; RaisePropertyChanged(() => TaskItemModels); } }

        public Visibility NullVisibility { get { return nullVisibility; } set { nullVisibility = value; RaisePropertyChanged(() => NullVisibility); } }

        public string NullTips { get { return nullTips; } set { nullTips = value; RaisePropertyChanged(() => NullTips); } }

        public RelayCommand<UserVbDes> SelectedToolCommand
        {
            get
            {
                // The command is created on first read and reused after that.
                return _selectedToolCommand ?? (_selectedToolCommand = new RelayCommand<UserVbDes>(p =>
                {
                    Tool = p;
                    // Cleared first so the tasks of a previously chosen tool never mix with the
                    // new one's.
                    TaskItemModels.Clear();
                    try
                    {
                        // The path is UserDataPath\Data\Download\<vbCode>. A missing folder, or a
                        // folder with no subfolder (First throws), lands in the catch and shows
                        // the broken-tool tip.
                        DirectoryInfo folder = new DirectoryInfo(Globals.UserDataPath + "\\Data\\Download\\" + p.vbCode);
                        var xml = new RealiaTaskXml(folder.GetDirectories().First().FullName + "\\TaskSetting.xml");
                        foreach (TaskModel task in xml.Tasks())
                        {
                            // Each task is stamped with the tool's code; AddExam later matches
                            // course tasks by this code together with the task code.
                            task.UnityToolCode = p.vbCode;
                            TaskItemModels.Add(ItemMapper.TaskModel2TaskItemModel(task));
                        }
                        // Set even when tasks were found, but it only shows while the list is
                        // empty because NullVisibility is collapsed below in that case.
                        NullTips = "该教具没有任务。";
                    }
                    catch (Exception ex)
                    {
                        logger.Error("读取教具任务失败：" + ex.Message);
                        NullTips = "教具异常，请卸载后重新下载使用。";
                    }
                    // Runs after either branch: tasks found hides the hint; no tasks or a read
                    // error shows it with the tip set above.
                    NullVisibility = TaskItemModels.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                }));
            }
        }

        public RelayCommand ComfirmCommand
        {
            get
            {
                return _comfirmCommand ?? (_comfirmCommand = new RelayCommand(() =>
                {
                    var selected = TaskItemModels.Where(x => x.IsChecked).ToList();
                    // An empty choice keeps the dialog open; it also covers the case of no tool
                    // chosen, since tasks are listed only after SelectedToolCommand sets Tool.
                    if (selected.Count == 0)
                    {
                        JMessageBox.Show(false, "请选择任务。");
                        return;
                    }
                    // Exam mode uses only the first checked task; any other checked tasks are
                    // ignored.
                    if (TaskOrExam == 1)
                    {
                        AddExam(selected[0]);
                        return;
                    }
                    // One message per task type. For example, checked tasks of types A, B, A give
                    // two messages: one holding both A tasks and one holding the B task, each with
                    // the chosen tool's code.
                    foreach (var group in selected.GroupBy(x => x.TaskType))
                    {
                        Messenger.Default.Send(new CreateVirTaskParam
                        {
                            Tasklist = group.Select(x => new TaskInputItem { TaskCode = x.UnityTaskCode, Title = x.Title }).ToList(),
                            TaskType = group.Key,
                            ToolCode = Tool.vbCode
                        }, "AddedTask");
                    }
                    // The dialog closes only after every group has been sent; in exam mode AddExam
                    // decides on its own whether to close.
                    IsEnabled = false;
                }));
            }
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => IsEnabled = false)); }
        }

        private void AddExam(TaskItemModel task)
        {
            // The mode is passed on to the name dialog, and ShowDialog blocks until it is closed.
            var names = new CoursesAddExamNameView { TaskOrExam = TaskOrExam };
            names.ShowDialog();
            // A cancel or an empty name leaves the task dialog open with nothing created.
            if (names.IsCancel || string.IsNullOrEmpty(names.TaskName))
                return;
            try
            {
                // Loads each project of the chosen course and then each project's tasks, one
                // server call per project. It keeps the first task whose tool code and task code
                // both match the checked task.
                TaskModel courseTask = new CourseCore().GetVirCourseProject(names.CourseId)
                    .SelectMany(item => new TaskCore().GetVirTaskExcs(item.Id.ToString()))
                    .FirstOrDefault(x => x.UnityToolCode == task.UnityToolCode && x.UnityTaskCode == task.UnityTaskCode);
                // An exam has to point at a task the course already holds, so nothing is created
                // without one.
                if (courseTask == null)
                {
                    JMessageBox.Show(false, "该课程中没有此任务，请先在实训课程中添加。");
                    return;
                }
                var param = new CreateVirToolExamParam
                {
                    Title = names.TaskName,
                    CubeCourseId = names.CourseId,
                    TimeLong = names.TimeLong,
                    TaskType = task.TaskType,
                    VirToolTaskId = courseTask.Id,
                    DetailContent = JsonConvert.SerializeObject(ItemMapper.TaskItemModel2TaskExam(task, names.tbCourse.Text))
                };
                string newId = new TaskCore().CreateVirToolExam(param);
                // An empty id or "0" counts as failure; an id that is not a number makes Convert
                // throw and ends in the catch below.
                if (string.IsNullOrEmpty(newId) || Convert.ToInt32(newId) == 0)
                {
                    JMessageBox.Show(false, "创建考核失败。");
                    return;
                }
                // A local copy is built from the values just sent, with status 1 and the local
                // current time, so listeners can show the new exam without reloading it.
                Messenger.Default.Send(new TaskModel
                {
                    Id = Convert.ToInt32(newId),
                    Title = param.Title,
                    TaskType = param.TaskType,
                    Status = 1,
                    CreationTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    DetailContent = param.DetailContent,
                    UnityToolCode = task.UnityToolCode,
                    UnityTaskCode = task.UnityTaskCode,
                    CourseId = param.CubeCourseId,
                    TimeLong = param.TimeLong
                }, "AddedExam");
                IsEnabled = false;
            }
            catch (Exception ex)
            {
                // Any failure in the server calls, the mapping or the id conversion is logged in
                // full, reported with a general message, and leaves the dialog open.
                logger.Error("创建考核失败" + ex);
                JMessageBox.Show(false, "创建考核项目失败，请稍后再试用或重新登录创建。");
            }
        }
    }
}
