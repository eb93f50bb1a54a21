/*
 * Drives breadcrumb navigation for a task's result view and starts the radar chart load. A
 * "ControlCollection" message carrying a ResultCourseModel rebuilds the breadcrumbs as course then
 * task and shows the radar area. It then fetches the task's exam or execution records, chosen by
 * the constructor's isExam flag, and sends them as "InitChartData" to ChartRadarViewModel. An
 * "ArgumentControl" message carrying a name hides the radar and adds or renames a third
 * breadcrumb. GoBackCommand and NavigationButtonCommand undo that third level, or send
 * "ChoiceExamCollection" or "ChoiceTestCollection" to leave the task.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class CollectionTaskViewModel : ViewModelBase
    {
        private static Logger logger;

        /// <summary>
        /// Visible while the radar chart is shown; Collapsed marks that an argument detail, the
        /// third breadcrumb level, is open instead.
        /// </summary>
        private Visibility checkedRadarVisibility;

        /// <summary>
        /// Fixed at construction; selects both the record query and which collection message is
        /// sent when leaving the task.
        /// </summary>
        private bool isExam;

        private ObservableCollection<Navigation> navigations = new ObservableCollection<Navigation>();

        private RelayCommand _goBackCommand;

        private RelayCommand<Navigation> _navigationButtonCommand;

        public Visibility CheckedRadarVisibility
        {
            get
            {
                return this.checkedRadarVisibility;
            }
            set
            {
                this.checkedRadarVisibility = value;
                this.RaisePropertyChanged(() => this.CheckedRadarVisibility);
            }
        }

        /// <summary>
        /// While _goBackCommand is unset the getter builds a fresh RelayCommand on every read; a
        /// value assigned through the setter is returned instead.
        /// </summary>
        public RelayCommand GoBackCommand
        {
            get
            {
                if (this._goBackCommand == null)
                {
                    return new RelayCommand(() =>
                    {
                        // Back steps out one level: from the argument detail it restores the radar
                        // and drops the third breadcrumb; from the radar view it sends 1 under the
                        // exam or test collection token.
                        if (this.CheckedRadarVisibility == Visibility.Collapsed)
                        {
                            this.CheckedRadarVisibility = Visibility.Visible;
                            if (this.Navigations.Count >= 3)
                            {
                                this.Navigations.RemoveAt(2);
                            }
                            return;
                        }
                        if (this.isExam)
                        {
                            Messenger.Default.Send<int>(1, "ChoiceExamCollection");
                            return;
                        }
                        Messenger.Default.Send<int>(1, "ChoiceTestCollection");
                    });
                }
                return this._goBackCommand;
            }
            set
            {
                this._goBackCommand = value;
            }
        }

        public ObservableCollection<Navigation> Navigations
        {
            get
            {
                return this.navigations;
            }
            set
            {
                this.navigations = value;
                this.RaisePropertyChanged(() => this.Navigations);
            }
        }

        public RelayCommand<Navigation> NavigationButtonCommand
        {
            get
            {
                if (this._navigationButtonCommand == null)
                {
                    return new RelayCommand<Navigation>((Navigation p) =>
                    {
                        // Clicking the task breadcrumb returns from the argument detail to the
                        // radar; with only two entries it changes nothing.
                        if (p.Level == 2 && this.Navigations.Count >= 3)
                        {
                            this.CheckedRadarVisibility = Visibility.Visible;
                            this.Navigations.RemoveAt(2);
                        }
                        // The argument breadcrumb is the current page, so clicking it has no
                        // effect.
                        if (p.Level == 3)
                        {
                            return;
                        }
                        // Clicking the course breadcrumb leaves the task by sending 1 under the
                        // exam or test collection token, as GoBackCommand does from the radar
                        // view.
                        if (p.Level == 1)
                        {
                            if (this.isExam)
                            {
                                Messenger.Default.Send<int>(1, "ChoiceExamCollection");
                                return;
                            }
                            Messenger.Default.Send<int>(1, "ChoiceTestCollection");
                        }
                    });
                }
                return this._navigationButtonCommand;
            }
            set
            {
                this._navigationButtonCommand = value;
            }
        }

        static CollectionTaskViewModel()
        {
            CollectionTaskViewModel.logger = LogManager.GetCurrentClassLogger();
        }

        public CollectionTaskViewModel(bool isExam)
            : base()
        {
            this.isExam = isExam;
            // Each handler is reached only by messages sent with its token and a matching payload
            // type.
            Messenger.Default.Register<string>(this, "ArgumentControl", new Action<string>(this.ArgumentControl));
            Messenger.Default.Register<ResultCourseModel>(this, "ControlCollection", new Action<ResultCourseModel>(this.ControlCollection));
        }

        private void ArgumentControl(string obj)
        {
            // Without course and task breadcrumbs there is nothing to attach an argument level to,
            // so the message is ignored.
            if (this.Navigations == null || this.Navigations.Count == 0)
            {
                return;
            }
            if (this.CheckedRadarVisibility == Visibility.Visible)
            {
                this.CheckedRadarVisibility = Visibility.Collapsed;
            }
            // A count of 3 means an argument is already shown, so selecting another one renames it
            // instead of stacking a fourth level.
            if (this.Navigations.Count == 3)
            {
                this.Navigations[2].Name = obj;
                return;
            }
            this.Navigations.Add(new Navigation()
            {
                Level = 3,
                Code = "Argument",
                Name = obj
            });
        }

        private void ControlCollection(ResultCourseModel p)
        {
            try
            {
                // Clearing first makes every ControlCollection message start a fresh two-level
                // trail, discarding any argument level.
                this.Navigations.Clear();
                this.Navigations.Add(new Navigation()
                {
                    Level = 1,
                    Code = Globals.LoginUser.CourseId.ToString(),
                    Name = Globals.LoginUser.CourseName
                });
                // The task label is the task name followed by its date, formatted yyyy/MM/dd, in
                // brackets; Convert.ToDateTime throws on an unparsable date, which the catch logs.
                string str = string.Concat(p.TaskName, "[", Convert.ToDateTime(p.TaskDate).ToString("yyyy/MM/dd"), "]");
                Navigation navigation = new Navigation()
                {
                    Level = 2,
                    Code = p.TaskId.ToString(),
                    Name = str
                };
                this.Navigations.Add(navigation);
                this.CheckedRadarVisibility = Visibility.Visible;
                List<RecordItemModel> recordItemModels = new List<RecordItemModel>();
                ResultCore resultCore = new ResultCore();
                // Exam mode reads exam records for the task, otherwise execution records; the list
                // goes out as an object payload so ChartRadarViewModel's object-typed registration
                // receives it.
                recordItemModels = (!this.isExam ? resultCore.GetVirToolExecRecordsByTask(p.TaskId.ToString()) : resultCore.GetVirToolExamRecords(p.TaskId.ToString()));
                Messenger.Default.Send<object>(recordItemModels, "InitChartData");
            }
            catch (Exception exception)
            {
                // Errors are logged with a fixed prefix; breadcrumbs added before the failure stay
                // in place.
                CollectionTaskViewModel.logger.Error(string.Concat("导航错误", exception.Message));
            }
        }
    }
}
