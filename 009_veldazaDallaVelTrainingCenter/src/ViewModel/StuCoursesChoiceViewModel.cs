/*
 * Loads the courses for the course chooser in the background and lists them in HeaderModels. A
 * fixed "添加课程" entry with Id 10000 is always kept last. Choosing that entry opens
 * StuCourseAddView, and a course added there is inserted before the entry. Choosing a real course
 * writes its id, title and end flag to the global login user and the matching cached user. It then
 * sends the course under the "StuSelectedCourse" token and clears IsEnabled. ComfirmCommand
 * repeats those effects for the last chosen course, and CancelCommand only clears IsEnabled.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class StuCoursesChoiceViewModel : ViewModelBase
    {
        private Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private ObservableCollection<CourseHeaderModel> headerModels = new ObservableCollection<CourseHeaderModel>();
        /// <summary>
        /// Starts true; every command that finishes the choice, and cancel, sets it to false.
        /// </summary>
        private bool isEnabled = true;
        private Visibility loadingVisibility;
        // 课程
        private CourseHeaderModel selectedModel;

        public StuCoursesChoiceViewModel()
        {
            // Captures the constructor thread's dispatcher for the UI callbacks posted by
            // InitData.
            DispatcherHelper.Initialize();
            LoadingVisibility = Visibility.Visible;
            InitData();
        }

        private void InitData()
        {
            // This try only covers starting the task; an exception thrown inside the task body is
            // handled by the faulted continuation, which logs it and hides the loading overlay.
            try
            {

            var core = new CourseCore();
            Task.Factory.StartNew(
              () =>
              {
                  // Posted before any add, so on the UI thread the list is cleared and the spinner
                  // shown before the first course arrives.
                  DispatcherHelper.CheckBeginInvokeOnUI(
                      () =>
                      {
                          LoadingVisibility = Visibility.Visible;
                          HeaderModels.Clear();
                      });
                  var result = core.GetVirCourses();
                  // Null or empty results leave only the add entry in the list.
                  if (result == null || result.Count == 0)
                  {
                      DispatcherHelper.CheckBeginInvokeOnUI(
                                 () =>
                                 {
                                     var myCourse = new CourseHeaderModel();
                                     // Id 10000 marks the add entry; SelectedItemCommand treats
                                     // any item with this Id as that entry.
                                     myCourse.Id = 10000;
                                     myCourse.Title = "添加课程";
                                     HeaderModels.Add(myCourse);

                                     if (LoadingVisibility == Visibility.Visible)
                                     {
                                         LoadingVisibility = Visibility.Collapsed;
                                     }
                                 });
                      return;
                  }
                  foreach (var model in result)
                  {
                      // One UI callback per course; the first add hides the spinner.
                      DispatcherHelper.CheckBeginInvokeOnUI(
                          () =>
                          {
                              HeaderModels.Add(ItemMapper.CourseHeader2CourseHeaderModel(model));
                              if (LoadingVisibility == Visibility.Visible && HeaderModels.Count >= 1)
                              {
                                  LoadingVisibility = Visibility.Collapsed;
                              }
                          });
                      // Paces the posts by 20 ms each, so ten courses take about 200 ms to appear
                      // one after another.
                      System.Threading.Thread.Sleep(20);
                  }

                  // Posted after every course, which keeps the add entry last; View_accept relies
                  // on that order.
                  DispatcherHelper.CheckBeginInvokeOnUI(
                                 () =>
                                 {
                                     var myCourse = new CourseHeaderModel();
                                     myCourse.Id = 10000;
                                     myCourse.Title = "添加课程";
                                     HeaderModels.Add(myCourse);
                                 });
              }).ContinueWith(
              t =>
              {
                  // Runs only on a faulted task. It logs the root cause and hides the spinner,
                  // leaving whatever entries were already added.
                  logger.Error(t.Exception.GetBaseException().Message);
                  DispatcherHelper.CheckBeginInvokeOnUI(
                      () => LoadingVisibility = Visibility.Collapsed);
              }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch(Exception ex)
            {
                LoadingVisibility = Visibility.Collapsed;
                logger.Error(ex.Message);
            }
        }

        #region 通用

        private RelayCommand _cancelCommand;

        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand
                    ?? (_cancelCommand = new RelayCommand(
                                         () =>
                                         {
                                             // Only clears IsEnabled; no course or user data
                                             // changes.
                                             IsEnabled = false;
                                         }));
            }
            set { _cancelCommand = value; }
        }

        private RelayCommand<CourseHeaderModel> _selectedItemCommand;

        public RelayCommand<CourseHeaderModel> SelectedItemCommand
        {
            get
            {
                return _selectedItemCommand
                    ?? (_selectedItemCommand = new RelayCommand<CourseHeaderModel>(
                        p =>
                        {
                            // The add entry opens a modal dialog and stops here; View_accept
                            // handles what the dialog adds.
                            if (p != null && p.Id == 10000)
                            {
                                var addCourse = new StuCourseAddView();
                                addCourse.accept += View_accept;
                                addCourse.ShowDialog();
                                return;
                            }
                            else if (p == null)
                            {
                                JMessageBox.Show(false, "请选择一门课程。");
                                return;
                            }
                            // Stored so that a later ComfirmCommand can repeat this choice.
                            selectedModel = p;
                            Core.Globals.LoginUser.CourseId = p.Id;
                            Core.Globals.LoginUser.CourseName = p.Title;
                            Core.Globals.LoginUser.CourseEnd = p.IsEnd;

                            // The cached user with the logged-in UserId gets the same three
                            // values; if none matches, only the global user changes.
                            var user = Core.LocalData.UserCache.Instance.Users.FirstOrDefault(x => x.Id == Core.Globals.LoginUser.UserId);
                            if (user != null)
                            {
                                user.CourseId = p.Id;
                                user.CourseName = p.Title;
                                user.CourseEnd = p.IsEnd;
                            }

                            // Only recipients registered with the "StuSelectedCourse" token
                            // receive the chosen course.
                            Messenger.Default.Send(p, "StuSelectedCourse");
                            IsEnabled = false;
                        }));
            }
            set { _selectedItemCommand = value; }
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
                                              // Nothing was chosen yet, or only the add entry was
                                              // clicked, so selectedModel is still null.
                                              if (selectedModel == null)
                                              {
                                                  JMessageBox.Show(false, "请选择一门课程。");
                                                  return;
                                              }
                                              Core.Globals.LoginUser.CourseId = selectedModel.Id;
                                              Core.Globals.LoginUser.CourseName = selectedModel.Title;
                                              Core.Globals.LoginUser.CourseEnd = selectedModel.IsEnd;

                                              var user = Core.LocalData.UserCache.Instance.Users.FirstOrDefault(x => x.Id == Core.Globals.LoginUser.UserId);
                                              if (user != null)
                                              {
                                                  user.CourseId = selectedModel.Id;
                                                  user.CourseName = selectedModel.Title;
                                                  user.CourseEnd = selectedModel.IsEnd;
                                              }
                                              Messenger.Default.Send(selectedModel, "StuSelectedCourse");
                                              IsEnabled = false;
                                          }));
            }
            set { _comfirmCommand = value; }
        }

        /// <summary>
        /// Keeps the add entry last while inserting the dialog's new course. For example, [A, B,
        /// add] becomes [A, B, New, add]. Last() throws if the list is empty.
        /// </summary>
        private void View_accept(object sender, EventArgs e)
        {
            // The sender is expected to be the StuCourseAddView that raised accept; any other
            // sender makes the next line throw.
            var view = sender as StuCourseAddView;
            var model = view.HeaderModel;
            var last = HeaderModels.Last();
            HeaderModels.Remove(last);
            HeaderModels.Add(model);
            HeaderModels.Add(last);
        }

        public ObservableCollection<CourseHeaderModel> HeaderModels
        {
            get
            {
                return headerModels;
            }

            set
            {
                headerModels = value;
                RaisePropertyChanged(() => HeaderModels);
            }
        }

        /// <summary>
        /// Raised by name rather than by expression, unlike the other properties; the view is left
        /// to react to the change.
        /// </summary>
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; RaisePropertyChanged("IsEnabled"); } }

        public Visibility LoadingVisibility
        {
            get { return loadingVisibility; }
            set
            {
                loadingVisibility = value;
                RaisePropertyChanged(() => LoadingVisibility);
            }
        }

        #endregion 通用
    }
}
