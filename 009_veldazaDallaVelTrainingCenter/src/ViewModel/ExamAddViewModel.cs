/*
 * Builds the data behind a dialog for creating an exam from one course-project task, and sends the
 * new exam to the rest of the app. The constructor starts a background load that fills a two-level
 * tree: each open course, with its projects as leaves. Picking a leaf through SelectedItemCommand
 * loads that project's tasks into TaskItemModels. The duration list sets TimeNumber to a default
 * of "30". ComfirmCommand checks the chosen leaf, task and duration, then creates the exam through
 * TaskCore. On success it posts a TaskModel under the "AddedExam" token. Both commands end by
 * calling the close callback.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class ExamAddViewModel : ViewModelBase
    {
        /// <summary>
        /// Currently chosen tree node. It starts as an empty model whose Name is null, and
        /// ComfirmCommand treats that as no project selected.
        /// </summary>
        private CourseTreeModel courceTreeModel = new CourseTreeModel();
        private ObservableCollection<CourseTreeModel> courceTreeModels = new ObservableCollection<CourseTreeModel>();
        private Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Replaced with the raw task list each time a project leaf is picked; TaskItemModels is
        /// rebuilt from it.
        /// </summary>
        public List<TaskModel> TaskList = new List<TaskModel>();
        private ObservableCollection<TaskItemModel> taskItemModels = new ObservableCollection<TaskItemModel>();
        private List<RadioButtonMVVM> timeNumList = new List<RadioButtonMVVM>();
        private RadioButtonMVVM timeNumSelected = new RadioButtonMVVM();
        private Visibility loadingVisibility;
        private Visibility nullVisibility;
        /// <summary>
        /// Visibility and text of the hint over the task list: one text before any project is
        /// chosen, another when the chosen project has no tasks.
        /// </summary>
        private Visibility null2Visibility;
        private string null2Tips;
        #region 通用

        /// <summary>
        /// Supplied by the owner of the dialog; run by CancelCommand and at the end of a confirm
        /// that does not throw.
        /// </summary>
        private Action _closeAction;

        public ExamAddViewModel(Action closeAction)
        {
            _closeAction = closeAction;
            // Captures the dispatcher of the thread running the constructor, which the background
            // course load later uses to marshal its updates.
            DispatcherHelper.Initialize();
            LoadingVisibility = Visibility.Visible;
            NullVisibility = Visibility.Collapsed;
            Null2Visibility = Visibility.Visible;
            Null2Tips = "请先选择课程项！";
            // InitCourseData returns at once and fills the tree later; InitTimeNum runs
            // synchronously, so TimeNumber already holds "30" when the constructor returns.
            InitCourseData();
            InitTimeNum();
        }

        /// <summary>
        /// 加载课程任务
        /// </summary>
        private void GetTaskItems()
        {
            try
            {
                // Clearing first means tasks of the previously chosen project never stay visible,
                // even if the fetch below throws.
                TaskItemModels.Clear();
                var core = new TaskCore();
                // The project leaf's Id is sent as a string; a null or empty result adds nothing
                // and falls through to the empty-project hint.
                TaskList = core.GetVirTaskExcs(CourceTreeModel.Id.ToString());
                if (null != TaskList && TaskList.Count >= 1)
                {
                    foreach (var item in TaskList)
                    {
                        var model = ItemMapper.TaskModel2TaskItemModel(item);
                        // Every task starts unchecked, so confirming needs an explicit check by
                        // the user.
                        model.IsChecked = false;
                        TaskItemModels.Add(model);
                    }
                }
                if (TaskItemModels.Count >= 1)
                {
                    Null2Visibility = Visibility.Collapsed;
                }
                else
                {
                    Null2Visibility = Visibility.Visible;
                    Null2Tips = "该课程项无任务，请在实训课程中添加相关任务！";
                }
            }
            catch(Exception ex)
            {
                // Only logged: the list stays cleared or partly filled, and the hint keeps
                // whatever state it had before the call.
                logger.Error("加载课程内容异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 加载课程内容
        /// </summary>
        private void InitCourseData()
        {
           
            // Both the tree and the selection are replaced, so any earlier selection is dropped
            // before the reload.
            CourceTreeModels = new ObservableCollection<CourseTreeModel>();
            CourceTreeModel = new CourseTreeModel();
            try
            {
                var core = new CourseCore();
                // The API calls run on a pool thread; every change to bound properties or the tree
                // is posted back through DispatcherHelper.
                Task.Factory.StartNew(
              () =>
              {
                  var result = core.GetVirCourses();
                  // A null course list hides the spinner and shows the empty state, then stops; an
                  // empty list instead reaches the final check below.
                  if (result == null)
                  {
                      DispatcherHelper.CheckBeginInvokeOnUI(
                       () =>
                       {
                           if (LoadingVisibility == Visibility.Visible)
                           {
                               LoadingVisibility = Visibility.Collapsed;
                              NullVisibility = Visibility.Visible;
                            }
                      });
                      return;
                  }
                  foreach (var model in result)
                  {
                      // Only courses with IsEnd equal to 0 are kept, and each one costs a separate
                      // project request.
                      if (model.IsEnd == 0)
                      {
                          var items = core.GetVirCourseProject(model.Id);
                          // A course with no projects is skipped, so it never appears in the tree.
                          if (items == null || items.Count == 0)
                              continue;

                          var treeModel = new CourseTreeModel();
                          treeModel.Id = model.Id;
                          treeModel.Name = model.Title;
                          treeModel.Children = new List<CourseTreeModel>();

                          foreach (var item in items)
                          {
                              var itemModel = new CourseTreeModel();
                              itemModel.Id = item.Id;
                              itemModel.Name = item.Name;
                              itemModel.Parent = treeModel;
                              // Leaves get a Parent and an empty Children list;
                              // SelectedItemCommand depends on both to tell leaves from course
                              // roots.
                              itemModel.Children = new List<CourseTreeModel>();

                              treeModel.Children.Add(itemModel);
                          }

                          // Each course is posted in its own UI callback, and the first one added
                          // hides the spinner.
                          DispatcherHelper.CheckBeginInvokeOnUI(
                                  () =>
                                  {
                                      CourceTreeModels.Add(treeModel);
                                      if (LoadingVisibility == Visibility.Visible && CourceTreeModels.Count >= 1)
                                      {
                                          LoadingVisibility = Visibility.Collapsed;
                                      }
                                  });
                      }
                  }

                  // Queued after every add, so the count already includes them. For example, if
                  // all three returned courses have IsEnd 1, nothing is added, and this step shows
                  // the empty state and hides the spinner.
                  DispatcherHelper.CheckBeginInvokeOnUI(
                                 () =>
                                 {
                                     if(NullVisibility== Visibility.Collapsed && CourceTreeModels.Count <= 0)
                                     {
                                         NullVisibility= Visibility.Visible;
                                         LoadingVisibility = Visibility.Collapsed;
                                     }
                                 });
              }).ContinueWith(t =>
              {
                  // Runs only when the task body threw, so t.Exception is never null here.
                  logger.Error("加载课程内容异常：" + t.Exception.GetBaseException().Message);
                  DispatcherHelper.CheckBeginInvokeOnUI(
                                 () =>
                                 {
                                     LoadingVisibility = Visibility.Collapsed;
                                     if (CourceTreeModels.Count <= 0)
                                     {
                                         NullVisibility = Visibility.Visible;
                                     }
                                 });
              }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch(Exception ex)
            {
                // Covers only creating and starting the task; failures inside it go to the faulted
                // continuation above.
                logger.Error("加载课程内容异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 初始化考核时长
        /// </summary>
        private void InitTimeNum()
        {
            // Four fixed duration choices, held as strings.
            TimeNumList = new List<RadioButtonMVVM>();
            TimeNumList.Add(new RadioButtonMVVM { Content = "15", IsSelected = false });
            TimeNumList.Add(new RadioButtonMVVM { Content = "30", IsSelected = false });
            TimeNumList.Add(new RadioButtonMVVM { Content = "45", IsSelected = false });
            TimeNumList.Add(new RadioButtonMVVM { Content = "60", IsSelected = false });
            // Index 1 is "30". Assigning through the property copies its Content into TimeNumber;
            // no IsSelected flag is set.
            TimeNumSelected = TimeNumList[1];
        }

        private RelayCommand _cancelCommand;

        public RelayCommand CancelCommand
        {
            get
            {
                // Created on first read and reused afterwards; the setter can replace it.
                return _cancelCommand
                    ?? (_cancelCommand = new RelayCommand(
                                         () =>
                                         {
                                             _closeAction();
                                         }));
            }
            set { _cancelCommand = value; }
        }


        private RelayCommand _comfirmCommand;
        public RelayCommand ComfirmCommand
        {
            get
            {
                return _comfirmCommand
                    ?? (_comfirmCommand = new RelayCommand(
                                          () =>
                                          {
                                              try
                                              {
                                                  // The initial empty model has a null Name, so
                                                  // confirming before picking a leaf stops here.
                                                  if (CourceTreeModel == null || string.IsNullOrEmpty(CourceTreeModel.Name))
                                                  {
                                                      JMessageBox.Show(false, "请选择考核项目。");
                                                      return;
                                                  }
                                                  // At least one task must be checked.
                                                  if (TaskItemModels == null || TaskItemModels.All(x => !x.IsChecked))
                                                  {
                                                      JMessageBox.Show(false, "请选择考核任务。");
                                                      return;
                                                  }
                                                  if (TimeNumber == null || string.IsNullOrEmpty(TimeNumber))
                                                  {
                                                      JMessageBox.Show(false, "请选择考核时长。");
                                                      return;
                                                  }
                                                  // Accepts only unsigned decimal integers without
                                                  // leading zeros: "45" and "0" pass, while "045",
                                                  // "-5" and "4.5" fail. A digit string beyond the
                                                  // Int32 range passes, but Convert.ToInt32 then
                                                  // throws, and the catch below reports it.
                                                  if (!Regex.IsMatch(TimeNumber, @"^(0|[1-9][0-9]*)$"))
                                                  {
                                                      JMessageBox.Show(false, "请填写正确的考试时长。");
                                                      return;
                                                  }
                                                  // If several tasks are checked, only the first in
                                                  // list order is used.
                                                  var selectedModel = TaskItemModels.FirstOrDefault(x => x.IsChecked);

                                                  var param = new CreateVirToolExamParam();
                                                  param.Title = selectedModel.Title;
                                                  // Only leaves can be selected, so Parent is the
                                                  // course; its Id and Name describe the course, not
                                                  // the project.
                                                  param.CubeCourseId = CourceTreeModel.Parent.Id;
                                                  param.TimeLong = Convert.ToInt32(TimeNumber);
                                                  param.TaskType = selectedModel.TaskType;
                                                  param.VirToolTaskId = selectedModel.Id;
                                                  // The task and the course name are mapped to an exam
                                                  // detail object, which is stored as JSON in
                                                  // DetailContent.
                                                  var teskexam = ItemMapper.TaskItemModel2TaskExam(selectedModel, CourceTreeModel.Parent.Name);
                                                  param.DetailContent = JsonConvert.SerializeObject(teskexam);

                                                  var taskcore = new TaskCore();
                                                  // The new id comes back as a string. Null, empty or
                                                  // "0" skips the notification; a non-numeric value
                                                  // makes Convert.ToInt32 throw into the catch.
                                                  var newid = taskcore.CreateVirToolExam(param);
                                                  if (!string.IsNullOrEmpty(newid) && Convert.ToInt32(newid) != 0)
                                                  {
                                                      // A local copy of the created exam for listeners:
                                                      // Status is set to 1, and CreationTime is the local
                                                      // clock formatted as "yyyy-MM-dd HH:mm:ss".
                                                      var newexam = new TaskModel();
                                                      newexam.Id = Convert.ToInt32(newid);
                                                      newexam.Title = selectedModel.Title;
                                                      newexam.UnityToolCode = selectedModel.UnityToolCode;
                                                      newexam.UnityTaskCode = selectedModel.UnityTaskCode;
                                                      newexam.Status = 1;
                                                      newexam.CreationTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); ;
                                                      newexam.TaskType = selectedModel.TaskType;
                                                      newexam.DetailContent = param.DetailContent;

                                                      // Only recipients registered with the "AddedExam"
                                                      // token receive this message.
                                                      Messenger.Default.Send(newexam, "AddedExam");
                                                  }

                                                  // Closes whether or not an id came back; only an
                                                  // exception keeps the dialog open.
                                                  _closeAction();
                                              }
                                              catch (Exception ex)
                                              {
                                                  // Any failure in validation, mapping, the API call
                                                  // or conversion ends here, and the dialog stays
                                                  // open.
                                                  JMessageBox.Show(false, "创建考核项目失败，请稍后再试用或重新登录创建。");
                                                  logger.Error("创建考核失败" + ex);
                                              }
                                          }));
            }
            set { _comfirmCommand = value; }
        }


        private RelayCommand<object> _selectedItemCommand;
        public RelayCommand<object> SelectedItemCommand
        {
            get
            {
                return _selectedItemCommand
                    ?? (_selectedItemCommand = new RelayCommand<object>(
                        p =>
                        {
                            try {
                                var item = p as CourseTreeModel;
                                // Course roots have no Parent and, having passed the project
                                // check, a non-empty Children list, so clicking them does nothing.
                                // Only project leaves trigger a task load. Exceptions are
                                // swallowed by the empty catch.
                                if (item != null && item.Parent != null && item.Children.Count == 0)
                                {
                                    CourceTreeModel = p as CourseTreeModel;
                                    GetTaskItems();
                                }
                            }catch(Exception)
                            {

                            }

                        }));
            }
            set { _selectedItemCommand = value; }
        }

        #endregion 通用

        public ObservableCollection<CourseTreeModel> CourceTreeModels
        {
            get
            {
                return courceTreeModels;
            }

            set
            {
                courceTreeModels = value;
                RaisePropertyChanged(() => CourceTreeModels);
            }
        }

        public CourseTreeModel CourceTreeModel
        {
            get
            {
                return courceTreeModel;
            }

            set
            {
                courceTreeModel = value;
                RaisePropertyChanged(() => CourceTreeModel);
            }
        }

        public Visibility LoadingVisibility
        {
            get { return loadingVisibility; }
            set
            {
                loadingVisibility = value;
                RaisePropertyChanged(() => LoadingVisibility);
            }
        }

        public Visibility NullVisibility
        {
            get { return nullVisibility; }
            set
            {
                nullVisibility = value;
                RaisePropertyChanged(() => NullVisibility);
            }
        }

        public Visibility Null2Visibility
        {
            get { return null2Visibility; }
            set
            {
                null2Visibility = value;
                RaisePropertyChanged(() => Null2Visibility);
            }
        }
        public string Null2Tips
        {
            get { return null2Tips; }
            set
            {
                null2Tips = value;
                RaisePropertyChanged(() => Null2Tips);
            }
        }

        public ObservableCollection<TaskItemModel> TaskItemModels
        {
            get
            {
                return taskItemModels;
            }

            set
            {
                taskItemModels = value;
                RaisePropertyChanged(() => TaskItemModels);
            }
        }

        /// <summary>
        /// 时间
        /// </summary>
        public List<RadioButtonMVVM> TimeNumList
        {
            get { return timeNumList; }
            set
            {
                timeNumList = value;
                RaisePropertyChanged(() => TimeNumList);
            }
        }
        public RadioButtonMVVM TimeNumSelected
        {
            get { return timeNumSelected; }
            set
            {
                timeNumSelected = value;
                RaisePropertyChanged(() => TimeNumSelected);
                // The value must not be null, because its Content is read to update TimeNumber.
                TimeNumber = TimeNumSelected.Content;
            }
        }

        private string timeNumber;

        /// <summary>
        /// ComfirmCommand validates this string rather than TimeNumSelected, so a value set here
        /// directly is what becomes TimeLong.
        /// </summary>
        public string TimeNumber
        {
            get
            {
                return timeNumber;
            }

            set
            {
                timeNumber = value;
                RaisePropertyChanged(() => TimeNumber);
            }
        }
    }
}
