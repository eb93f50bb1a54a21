/*
 * Builds a random question set for a practice, test or classroom task from a question bank and
 * submits it. The constructor sets the task label, creates one callback shared by every knowledge
 * checkbox, and starts loading question structures in the background. Selecting the first
 * structure loads its knowledge points. The checked points then query question pools, and each
 * pool's pick count is capped using the per-type counts that ComputeChoiceQuetionStr recorded last
 * time. BuildCommand draws distinct random questions from each pool, submits the request, and on
 * success closes the window and opens a preview.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.AutoTest;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using System;
using System.Windows.Input;
using System.Collections.Generic;
using veldaza.DallaVel.WPF.Control;
using System.Collections.ObjectModel;
using System.Linq;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity
{
    public class AotoTestViewModel : BaseViewModel
    {
        /// <summary>
        /// Label used in the confirmation prompt and in the submit log arguments; the constructor
        /// may replace it based on TaskType.
        /// </summary>
        private string TaskName = "测试练习";
        private int _questionCount;
        public int QuestionCount
        {
            get { return _questionCount; }
            set
            {
                _questionCount = value;
                NotifyPropertyChanged("QuestionCount");
            }
        }
        private double _questionScore;
        public double QuestionScore
        {
            get { return _questionScore; }
            set
            {
                _questionScore = value;
                NotifyPropertyChanged("QuestionScore");
            }
        }
        /// <summary>
        /// Per-type totals stored by the last ComputeChoiceQuetionStr run, reused as caps when
        /// pools are reloaded. They start at 0, so the first pool query sets every single-choice,
        /// multiple-choice and true/false pool to 0 picks.
        /// </summary>
        private int singleCount { get; set; }
        private int multiCount { get; set; }
        private int judgeCount { get; set; }
        /// <summary>
        /// One callback shared by every knowledge item, the two sentinel entries included; it
        /// receives the item's new checked state and its BankKeyId.
        /// </summary>
        private Action<bool, string> KnowledgeIsCheckedAction { get; set; }

        /// <summary>
        /// Request object supplied by the caller; BuildCommand fills its question items and total
        /// score before sending it.
        /// </summary>
        SubmitAutoQuestionBankInput submitAutoQuetionModel { get; set; }

        private ObservableCollection<QuestionBankStuctModel> _questionBankStuctList = new ObservableCollection<QuestionBankStuctModel>();

        private ObservableCollection<QuestionBankKnowledgeModel> _questionBankKnowledgePointList = new ObservableCollection<QuestionBankKnowledgeModel>();

        private QuestionBankStuctModel _selectedQuestionBankStuct;

        public QuestionBankStuctModel SelectedQuestionBankStuct
        {
            get
            {
                return _selectedQuestionBankStuct;
            }
            set
            {
                _selectedQuestionBankStuct = value;
                RaisePropertyChanged("SelectedQuestionBankStuct");
                // Choosing a structure reloads its knowledge points, and that reload in turn
                // re-queries the question pools; a null selection loads nothing.
                if (value != null)
                    GetKnowledgePointByStuctID(value.Id);
            }
        }

        private GetQuestionBankAutoItemsOutput _autoTestQuestionItem;

        public ObservableCollection<QuestionBankStuctModel> QuestionBankStuctList
        {
            get { return _questionBankStuctList; }
            set
            {
                _questionBankStuctList = value;
            }
        }

        public ObservableCollection<QuestionBankKnowledgeModel> QuestionBankKnowledgePointList
        {
            get { return _questionBankKnowledgePointList; }
            set
            {
                _questionBankKnowledgePointList = value;
            }
        }

        public GetQuestionBankAutoItemsOutput AutoTestQuestionItem
        {
            get { return _autoTestQuestionItem; }
            set
            {
                _autoTestQuestionItem = value;
                NotifyPropertyChanged("AutoTestQuestionItem");
            }
        }

        public AotoTestViewModel(SubmitAutoQuestionBankInput _autoQuetionModel)
        {
            // The label is refined only when DirId is nonzero; TaskType values other than 1, 3 and
            // 4 keep the default label.
            if (_autoQuetionModel.DirId != 0)
            {
                switch (_autoQuetionModel.TaskType)
                {
                    case 1: { TaskName = "练习"; }
                        break;
                    case 3: { TaskName = "课堂互动"; }
                        break;
                    case 4: { TaskName = "测试"; }
                        break;
                }
            }
            submitAutoQuetionModel = _autoQuetionModel;
            KnowledgeIsCheckedAction = new Action<bool, string>((isCheked, bankKeyId) =>
            {
                // "-1" is the all item: checking or unchecking it gives every knowledge item the
                // same state, including itself and the "-2" entry.
                if (bankKeyId == "-1")
                {
                    foreach (var knowledge in QuestionBankKnowledgePointList)
                    {
                        // The callback is detached during each assignment and reattached
                        // afterwards, so a setter that invokes IsCheckedAction cannot re-enter
                        // this handler once per item.
                        knowledge.IsCheckedAction = null;
                        knowledge.IsChecked = isCheked;
                        knowledge.IsCheckedAction = KnowledgeIsCheckedAction;
                    }
                }
                else if (!isCheked)
                {
                    // Unchecking any single point also unchecks the all item, which
                    // GetKnowledgePointByStuctID inserts at index 0. Checking a single point
                    // leaves the all item as it is.
                    QuestionBankKnowledgePointList[0].IsCheckedAction = null;
                    QuestionBankKnowledgePointList[0].IsChecked = isCheked;
                    QuestionBankKnowledgePointList[0].IsCheckedAction = KnowledgeIsCheckedAction;
                }
                // Either branch ends by re-running the pool query with the new selection.
                GetStuctKnowledgeByQuestion();
            });
            // Loading starts from the constructor, so the instance begins fetching as soon as it
            // is created.
            Initializetion();
        }

        public void Initializetion()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Runs on a worker thread; a null response leaves the structure list empty and
                // nothing selected.
                var response = TerminalPool.Read<ResultResponseModel<List<QuestionBankStuctModel>>>(TerminalPool.CommandList["GetQuestionStructs"].SetValue());
                if (response != null)
                {
                    foreach (var item in response.Result)
                        App.Current.Dispatcher.Invoke(new Action(() => { QuestionBankStuctList.Add(item); }));
                    if (QuestionBankStuctList.Count > 0)
                        SelectedQuestionBankStuct = QuestionBankStuctList[0];
                }
            }
                        );
        }

        private void GetKnowledgePointByStuctID(int stuctID)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // IsWaitVisibility drives a busy indicator; it is set from this worker thread
                // around the remote call.
                IsWaitVisibility = System.Windows.Visibility.Visible;
                // Old points are cleared before the request, so the list is empty while loading
                // and stays empty if the response is null.
                App.Current.Dispatcher.Invoke(new Action(() => { QuestionBankKnowledgePointList.Clear(); }));
                var resulKnowledge = TerminalPool.Read<ResultResponseModel<List<QuestionBankKnowledgeModel>>>(TerminalPool.CommandList["GetQuestionKnowledge"].SetValue(new string[] { stuctID.ToString() }));
                IsWaitVisibility = System.Windows.Visibility.Collapsed;
                if (resulKnowledge != null)
                {
                    App.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The list order is: the all item ("-1") first, then the server's points,
                        // then a "-2" item for questions with no point set. The callback depends
                        // on the all item sitting at index 0.
                        QuestionBankKnowledgePointList.Add(new QuestionBankKnowledgeModel
                        {
                            BankKeyId = "-1",
                            IsCheckedAction = KnowledgeIsCheckedAction,
                            Title = "全部"
                        });
                        foreach (var item in resulKnowledge.Result)
                        {
                            item.IsCheckedAction = KnowledgeIsCheckedAction;
                            QuestionBankKnowledgePointList.Add(item);
                        }
                        QuestionBankKnowledgePointList.Add(new QuestionBankKnowledgeModel
                        {
                            BankKeyId = "-2",
                            IsCheckedAction = KnowledgeIsCheckedAction,
                            Title = "未设置"
                        });
                    }));
                    // Runs after the synchronous Invoke, so the pool query sees the new list; no
                    // pools are fetched when the knowledge response is null.
                    GetStuctKnowledgeByQuestion();
                }
            }
                        );
        }

        private void GetStuctKnowledgeByQuestion()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                IsWaitVisibility = System.Windows.Visibility.Visible;
                // Knowledge holds the KnowledgeTitle of every checked item, sentinels included.
                // All is -1 when the all item is checked, otherwise 0. With nothing checked,
                // Knowledge is an empty array.
                var redModel = new StuctKnowledgeGetQuestionModel()
                {
                    StructId = SelectedQuestionBankStuct.Id,
                    Knowledge = QuestionBankKnowledgePointList.Where(q => q.IsChecked).ToList().ConvertAll(q => q.KnowledgeTitle).ToArray(),
                    All = QuestionBankKnowledgePointList.Any(q => q.BankKeyId == "-1" && q.IsChecked) ? -1 : 0
                };
                var result = TerminalPool.Read<ResultResponseModel<GetQuestionBankAutoItemsOutput>>(TerminalPool.CommandList["GetQuestionBankItems"].SetValue(null, redModel));
                IsWaitVisibility = System.Windows.Visibility.Collapsed;
                if (result != null)
                {
                    AutoTestQuestionItem = result.Result;
                    // Pools are sorted by question type, which keeps pools of the same type next
                    // to each other.
                    AutoTestQuestionItem.QuestionbanksItems = AutoTestQuestionItem.QuestionbanksItems.OrderBy(q => q.QuestionType).ToList();
                    // Each single-choice, multiple-choice and true/false pool gets the count last
                    // chosen for its type, capped at its size. For example, singleCount 5 and a
                    // pool of 3 ids give AutoQuestionNumber 3. Other types keep the number the
                    // server returned.
                    foreach (var item in AutoTestQuestionItem.QuestionbanksItems)
                    {
                        switch (item.QuestionType)
                        {
                            case CubeQuestionPatternEnum.单选题: { item.AutoQuestionNumber = Math.Min(singleCount, item.QuestionIds.Count); }
                                break;
                            case CubeQuestionPatternEnum.多选题: { item.AutoQuestionNumber = Math.Min(multiCount, item.QuestionIds.Count); }
                                break;
                            case CubeQuestionPatternEnum.判断题: { item.AutoQuestionNumber = Math.Min(judgeCount, item.QuestionIds.Count); }
                                break;
                        }
                    }
                }
                else
                {
                    // A failed query clears the pools, and the recount below then sets both totals
                    // to 0.
                    AutoTestQuestionItem = null;
                }
                // Recomputes the displayed totals and stores the per-type counts that the next
                // query reuses.
                ComputeChoiceQuetionStr();
            }
                       );
        }

        RelayCommand _buildCommand = null;

        public ICommand BuildCommand
        {
            get
            {
                if (_buildCommand == null)
                    _buildCommand = new RelayCommand(delegate (object param)
                    {
                        // The command parameter is expected to be the AotoTestWindow; it is closed
                        // through DialogResult on success.
                        if (param == null)
                            return;
                        var window = param as AotoTestWindow;
                        // Both totals come from ComputeChoiceQuetionStr, so an empty selection
                        // stops here before any confirmation dialog.
                        if (QuestionCount == 0)
                        {
                            CustomerMssageBox.Info("总题目数不能为0");
                            return;
                        }
                        if (QuestionScore == 0)
                        {
                            CustomerMssageBox.Info("总分数不能为0");
                            return;
                        }
                        if (!CustomerMssageBox.Question($"已选择{QuestionCount}题,共{QuestionScore}分,是否生成{TaskName}？")) return;
                        // For each pool, this picks AutoQuestionNumber distinct indexes into
                        // QuestionIds, redrawing on repeats. Each pick appends an item with the
                        // pool's type and per-question score. The list is cleared first, so a
                        // repeated build replaces the earlier draws.
                        submitAutoQuetionModel.AutoQuestionBankItems.Clear();
                        // The redraw loop ends only when AutoQuestionNumber is at most
                        // QuestionIds.Count, which the Math.Min caps set. For example, 3 picks
                        // from 10 ids keeps drawing until three different indexes are held.
                        foreach (var item in AutoTestQuestionItem.QuestionbanksItems)
                        {
                            List<int> listIndex = new List<int>();
                            for (int i = 0; i < item.AutoQuestionNumber; i++)
                            {
                                var index = new Random().Next(0, item.QuestionIds.Count);
                                while (listIndex.Contains(index))
                                {
                                    index = new Random().Next(0, item.QuestionIds.Count);
                                }
                                listIndex.Add(index);
                                submitAutoQuetionModel.AutoQuestionBankItems.Add(new AutoQuestionBankItem()
                                {
                                    QuestionId = item.QuestionIds[index],
                                    QuestionType = item.QuestionType,
                                    Score = item.Score
                                });
                            }
                        }
                        // The total sent equals the sum of Score over all drawn items, because
                        // each pool contributes Score times AutoQuestionNumber.
                        submitAutoQuetionModel.TotalScore = QuestionScore;
                        IsWaitVisibility = System.Windows.Visibility.Visible;
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            // Log arguments passed with the request are the operating system, the
                            // software version, a fixed section label and the task label. The
                            // integer result is the id of the created exercise and goes into the
                            // preview address.
                            var t = TerminalPool.Read<ResultResponseModel<int>>(TerminalPool.CommandList["SubmitAutoQuestionBanks"].SetValue(null, submitAutoQuetionModel)
                                    .SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", TaskName));
                            IsWaitVisibility = System.Windows.Visibility.Collapsed;
                            // On a null or unsuccessful response, only the busy indicator is
                            // cleared and the window stays open.
                            if (t != null && t.Success)
                            {
                                App.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    window.DialogResult = true;
                                    // A positive DirId opens the exercise preview page; otherwise
                                    // the activity preview page opens and also receives the task
                                    // type.
                                    if (submitAutoQuetionModel.DirId > 0)
                                    {
                                        string url = TerminalPool.WebApiAddress2 + $"/CubeExercise/ExercisePreview?id={t.Result.ToString()}&isapp=false";
                                        TestAndExerciseWebBrower.ShowWebBrowerDialog(url, submitAutoQuetionModel.QuestionTitle + "预览");
                                    }
                                    else
                                    {
                                        string url = TerminalPool.WebApiAddress2 + $"/CubeExercise/ExerciseActivityPreview?id={t.Result.ToString()}&type={submitAutoQuetionModel.TaskType}&isapp=false";
                                        TestAndExerciseWebBrower.ShowWebBrowerDialog(url, submitAutoQuetionModel.QuestionTitle + "预览");
                                    }
                                    Globals.ShowToolTip("生成成功");
                                }));
                            }
                        });
                    });
                return _buildCommand;
            }
        }

        /// <summary>
        /// 统计已选统计
        /// </summary>
        public void ComputeChoiceQuetionStr()
        {
            // With no pool data, both totals reset to 0 and the per-type counts keep their earlier
            // values.
            if (AutoTestQuestionItem == null || AutoTestQuestionItem.QuestionbanksItems == null)
            {
                QuestionCount = 0;
                QuestionScore = 0;
                return;
            }
            // Example: a single-choice pool worth 2 with 5 picks plus a true/false pool worth 1
            // with 10 picks gives 15 questions and 20 points.
            QuestionCount = AutoTestQuestionItem.QuestionbanksItems.Sum(s => s.AutoQuestionNumber);
            QuestionScore = AutoTestQuestionItem.QuestionbanksItems.Sum(s => s.Score * s.AutoQuestionNumber);

            // These per-type sums become the caps applied the next time
            // GetStuctKnowledgeByQuestion loads pools.
            singleCount = AutoTestQuestionItem.QuestionbanksItems.Where(s => s.QuestionType == CubeQuestionPatternEnum.单选题).Sum(s => s.AutoQuestionNumber);
            multiCount = AutoTestQuestionItem.QuestionbanksItems.Where(s => s.QuestionType == CubeQuestionPatternEnum.多选题).Sum(s => s.AutoQuestionNumber);
            judgeCount = AutoTestQuestionItem.QuestionbanksItems.Where(s => s.QuestionType == CubeQuestionPatternEnum.判断题).Sum(s => s.AutoQuestionNumber);
        }
    }
}
