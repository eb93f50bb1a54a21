/*
 * Loads the teacher's courses on a worker thread as soon as it is built, then adds them on the UI
 * thread sorted by id. The loading indicator is hidden whether or not the load succeeded. Clicking
 * a course chooses it at once; confirm reuses the last click through the shared selectedModel
 * field, and both paths end in Choose.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// The teacher's courses to choose the current one from; the choice is stored on the logged-in
    /// user and its cache entry and sent as "SelectedCourse".
    /// </summary>
    public class CoursesChoiceViewModel : ViewModelBase
    {
        private Logger logger = LogManager.GetCurrentClassLogger();
        private ObservableCollection<CourseHeaderModel> headerModels = new ObservableCollection<CourseHeaderModel>();
        private bool isEnabled = true;
        private Visibility loadingVisibility = Visibility.Visible;
        private CourseHeaderModel selectedModel;
        private RelayCommand<CourseHeaderModel> _selectedItemCommand;
        private RelayCommand _comfirmCommand;
        private RelayCommand _cancelCommand;

        public CoursesChoiceViewModel()
        {
            // Called before the worker starts, so DispatcherHelper captures the dispatcher of the
            // thread that builds this model. That dispatcher is the one the worker's
            // CheckBeginInvokeOnUI calls post to.
            DispatcherHelper.Initialize();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The whole list is built on the worker, so only the adding touches the bound
                    // collection, and it does so on the UI thread.
                    var courses = new CourseCore().GetVirCourses().OrderBy(x => x.Id).Select(ItemMapper.CourseHeader2CourseHeaderModel).ToList();
                    DispatcherHelper.CheckBeginInvokeOnUI(() => courses.ForEach(HeaderModels.Add));
                }
                catch (Exception ex)
                {
                    // On failure the list stays empty and the error is only logged, not shown to
                    // the user.
                    logger.Error("获取课程失败：" + ex.Message);
                }
                // Reached after both success and failure, so the indicator never stays up.
                DispatcherHelper.CheckBeginInvokeOnUI(() => LoadingVisibility = Visibility.Collapsed);
            });
        }

        public ObservableCollection<CourseHeaderModel> HeaderModels
        {
            get { return headerModels; }
            set { headerModels = value; RaisePropertyChanged(() => HeaderModels); }
        }

        /// <summary>False closes the window.</summary>
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; RaisePropertyChanged(() => IsEnabled); } }

        public Visibility LoadingVisibility
        {
            get { return loadingVisibility; }
            set { loadingVisibility = value; RaisePropertyChanged(() => LoadingVisibility); }
        }

        /// <summary>Chooses the course clicked.</summary>
        public RelayCommand<CourseHeaderModel> SelectedItemCommand
        {
            get { return _selectedItemCommand ?? (_selectedItemCommand = new RelayCommand<CourseHeaderModel>(p => { selectedModel = p; Choose(); })); }
        }

        /// <summary>Chooses the course clicked last.</summary>
        public RelayCommand ComfirmCommand
        {
            get { return _comfirmCommand ?? (_comfirmCommand = new RelayCommand(Choose)); }
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => IsEnabled = false)); }
        }

        private void Choose()
        {
            if (selectedModel == null)
            {
                JMessageBox.Show(false, "请选择一门课程。");
                return;
            }
            // The chosen id, title and end flag are written both to the logged-in user and to its
            // cache entry so the two agree. If the cache holds no user with that id, only the
            // logged-in user changes.
            Globals.LoginUser.CourseId = selectedModel.Id;
            Globals.LoginUser.CourseName = selectedModel.Title;
            Globals.LoginUser.CourseEnd = selectedModel.IsEnd;
            var user = UserCache.Instance.Users.FirstOrDefault(x => x.Id == Globals.LoginUser.UserId);
            if (user != null)
            {
                user.CourseId = selectedModel.Id;
                user.CourseName = selectedModel.Title;
                user.CourseEnd = selectedModel.IsEnd;
            }
            // The course is sent before the window closes, so listeners have it by the time the
            // dialog is gone.
            Messenger.Default.Send(selectedModel, "SelectedCourse");
            IsEnabled = false;
        }
    }
}
