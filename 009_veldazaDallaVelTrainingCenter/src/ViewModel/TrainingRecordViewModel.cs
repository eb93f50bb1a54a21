using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 成绩: the records of the exercise or exam that "NavigationControl" names (Navigation.Type 1
    /// or 2, Code its id): a teacher sees every student's, a student his own. The chosen record's
    /// steps show below it. Going back sends 1 to the page that showed the records.
    /// </summary>
    public class TrainingRecordViewModel : ViewModelBase
    {
        private Logger logger = LogManager.GetCurrentClassLogger();
        private ResultCore core = new ResultCore();
        private Navigation navigation;
        private ObservableCollection<Navigation> navigations = new ObservableCollection<Navigation>();
        private ObservableCollection<ResultScoreModel> resultScoreModels = new ObservableCollection<ResultScoreModel>();
        private ObservableCollection<ResultStepModel> resultStepModels = new ObservableCollection<ResultStepModel>();
        private ResultScoreModel selectedScore;
        private Visibility loadingVisibility = Visibility.Collapsed;
        private Visibility nullVisibility = Visibility.Collapsed;
        private RelayCommand _goBackCommand;
        private RelayCommand<Navigation> _navigationButtonCommand;

        public TrainingRecordViewModel()
        {
            DispatcherHelper.Initialize();
            Messenger.Default.Register<Navigation>(this, "NavigationControl", NavigationControl);
        }

        public ObservableCollection<Navigation> Navigations { get { return navigations; } set { navigations = value; RaisePropertyChanged(() => Navigations); } }

        public ObservableCollection<ResultScoreModel> ResultScoreModels { get { return resultScoreModels; } set { resultScoreModels = value; RaisePropertyChanged(() => ResultScoreModels); } }

        /// <summary>The steps of SelectedScore.</summary>
        public ObservableCollection<ResultStepModel> ResultStepModels { get { return resultStepModels; } set { resultStepModels = value; RaisePropertyChanged(() => ResultStepModels); } }

        public ResultScoreModel SelectedScore
        {
            get { return selectedScore; }
            set
            {
                selectedScore = value;
                RaisePropertyChanged(() => SelectedScore);
                ResultStepModels.Clear();
                if (value == null)
                    return;
                int index = 1;
                foreach (RecordStepModel step in core.GetVirExecRecordStep(value.Id.ToString()))
                {
                    ResultStepModels.Add(new ResultStepModel
                    {
                        Index = (index++).ToString(),
                        StepInfo = step.StepInfo,
                        Description = step.Description,
                        Score = step.Score,
                        FullScore = step.FullScore,
                        OperateTime = step.OperateTime,
                        ToolUse = step.ToolUse,
                        WorkingOrder = step.WorkingOrder,
                        IsStandard = step.IsStandard ? "是" : "否",
                        IsError = !step.IsStandard,
                        ErrorInfo = string.IsNullOrEmpty(step.ErrorInfo) ? null : JsonConvert.DeserializeObject<List<ErrorInfo>>(step.ErrorInfo)
                    });
                }
            }
        }

        public Visibility LoadingVisibility { get { return loadingVisibility; } set { loadingVisibility = value; RaisePropertyChanged(() => LoadingVisibility); } }

        public Visibility NullVisibility { get { return nullVisibility; } set { nullVisibility = value; RaisePropertyChanged(() => NullVisibility); } }

        public RelayCommand GoBackCommand
        {
            get { return _goBackCommand ?? (_goBackCommand = new RelayCommand(GoBack)); }
        }

        /// <summary>The course crumb goes back; the record's own does nothing.</summary>
        public RelayCommand<Navigation> NavigationButtonCommand
        {
            get
            {
                return _navigationButtonCommand ?? (_navigationButtonCommand = new RelayCommand<Navigation>(p =>
                {
                    if (p != null && p.Level == 1)
                        GoBack();
                }));
            }
        }

        private void GoBack()
        {
            if (navigation == null)
                return;
            string token = navigation.Type == (int)NavigationEnum.ExamRecord ? "ShowExamRecord" : Globals.RoleType == (int)UserRoleEnum.Teacher ? "ShowRecord" : "ShowStuRecord";
            Messenger.Default.Send((int)CourseDetailEnum.TaskList, token);
        }

        private void NavigationControl(Navigation nav)
        {
            navigation = nav;
            Navigations.Clear();
            Navigations.Add(new Navigation { Level = 1, Code = Globals.LoginUser.CourseId.ToString(), Name = Globals.LoginUser.CourseName, Type = nav.Type });
            Navigations.Add(nav);
            ResultScoreModels.Clear();
            ResultStepModels.Clear();
            LoadingVisibility = Visibility.Visible;
            NullVisibility = Visibility.Collapsed;
            bool teacher = Globals.RoleType == (int)UserRoleEnum.Teacher;
            bool exam = nav.Type == (int)NavigationEnum.ExamRecord;
            Task.Factory.StartNew(() =>
            {
                List<RecordItemModel> records = exam
                    ? (teacher ? core.GetVirToolExamRecords(nav.Code) : core.GetVirToolExamRecordsByExec(nav.Code))
                    : (teacher ? core.GetVirToolExecRecordsByTask(nav.Code) : core.GetVirToolExecRecordsByExec(nav.Code));
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    foreach (RecordItemModel record in records.OrderByDescending(x => x.CreateTime))
                        ResultScoreModels.Add(ItemMapper.RecordItemModel2ResultScoreModel(record));
                    LoadingVisibility = Visibility.Collapsed;
                    NullVisibility = ResultScoreModels.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                });
            });
        }
    }
}
