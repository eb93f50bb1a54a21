/*
 * Backs a dialog for picking questions from a question bank. The user's filter choices are held in
 * the checked* fields: structure, knowledge point, question type, cognition, difficulty, plus
 * keyword, sort and page. Each change goes through GetQuetionBank, which runs a paged query on a
 * background task and fills QuestionBankList through the dispatcher. Loads share lockObj, isStop
 * and task, so a new load flags the running one to stop and waits for the lock. Ticked rows
 * collect in ChoiceQuestionList across pages and filters. SureChoiceCommand turns that list into
 * JSON and passes it to choiceQuesJsonAction, or to the browser page when no callback is set.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.Communication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel.QuestionBank
{
    /// <summary>
    /// 选择题目
    /// </summary>
    public class ChoiceQuestionViewModel : BaseViewModel
    {
        /// <summary>
        /// -1 stands for the "全部" structure entry and is sent to the server as "no structure
        /// filter".
        /// </summary>
        private int _checkedStuctID = -1;
        private int checkedStuctID
        {
            get { return _checkedStuctID; }
            // Going back to -1 also clears the knowledge point, because a point is only chosen
            // inside a structure.
            set
            {
                _checkedStuctID = value;
                if (value == -1)
                {
                    checkedKnowledgePointID = "";
                }
            }
        }
        /// <summary>
        /// Sent as-is as the knowledge point argument of the query. The empty string means no point
        /// filter. A non-empty value is the selected point's Title, as set in
        /// SelectedKnowledgePoint.
        /// </summary>
        private string checkedKnowledgePointID { get; set; } = "";
        /// <summary>
        /// These three match the Code of the ConfigSetting that was ticked. -1 is the Code of each
        /// "全部" entry added in Initialization.
        /// </summary>
        private int checkedQueTypeID { get; set; } = -1;
        private int checkedDiffID { get; set; } = -1;
        private int checkedConfigID { get; set; } = -1;
        /// <summary>
        /// Sent as the page index of the query. The page size is fixed at "10" in FillQuetionBank.
        /// </summary>
        public int PageIndex { get; set; }
        /// <summary>
        /// Called on the UI thread with TotalCount after every page load that returns data.
        /// </summary>
        public Action<int> pageChangeAction { get; set; }
        /// <summary>
        /// When set, it receives the JSON of the chosen questions on confirm. When null,
        /// TestAndExerciseWebBrower.ResultChoiceQuestion gets it instead.
        /// </summary>
        public Action<string> choiceQuesJsonAction { get; set; }
        private Visibility _knowledgePointVisible = Visibility.Collapsed;
        /// <summary>
        /// 知识点可见性
        /// </summary>
        public Visibility KnowledgePointVisible
        {
            get { return _knowledgePointVisible; }
            set { _knowledgePointVisible = value; RaisePropertyChanged("KnowledgePointVisible"); }
        }
        /// <summary>
        /// Codes toggled by SortCommand: "date" switches between 0 and 1, "count" between 2 and 3.
        /// From 1, pressing "count" gives 2.
        /// </summary>
        private int _sort = 0;
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort
        {
            get { return _sort; }
            set { _sort = value; RaisePropertyChanged("Sort"); }
        }
        private int _totalCount = 0;
        /// <summary>
        /// 总数量
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; RaisePropertyChanged("TotalCount"); }
        }
        private string _keyword;
        public string Keyword
        {
            get { return _keyword; }
            set
            {
                _keyword = value;
                NotifyPropertyChanged("Keyword");
            }
        }
        /// <summary>
        /// Starts with the "全部" entry of Id -1, then server structures are appended.
        /// </summary>
        private ObservableCollection<QuestionBankStuctModel> _questionBankStuctList = new ObservableCollection<QuestionBankStuctModel>();
        /// <summary>
        /// 知识点结构列表
        /// </summary>
        public ObservableCollection<QuestionBankStuctModel> QuestionBankStuctList
        {
            get { return _questionBankStuctList; }
            set { _questionBankStuctList = value; }
        }
        private ObservableCollection<QuestionBankKnowledgeModel> _questionBankKnowledgePointList = new ObservableCollection<QuestionBankKnowledgeModel>();
        /// <summary>
        /// 知识点列表
        /// </summary>
        public ObservableCollection<QuestionBankKnowledgeModel> QuestionBankKnowledgePointList
        {
            get { return _questionBankKnowledgePointList; }
            set { _questionBankKnowledgePointList = value; }
        }
        /// <summary>
        /// Holds three filter lists. Each one starts with a "全部" entry of Code -1, followed by the
        /// server's entries.
        /// </summary>
        private QuestionBankConfigModel _questionBankConfigQueType = new QuestionBankConfigModel();
        /// <summary>
        /// 题型
        /// </summary>
        public QuestionBankConfigModel QuestionBankConfigQueType
        {
            get { return _questionBankConfigQueType; }
            set
            {
                _questionBankConfigQueType = value;
                RaisePropertyChanged("QuestionBankConfigQueType");
            }
        }
        private QuestionBankKnowledgeModel _selectedKnowledgePoint;
        public QuestionBankKnowledgeModel SelectedKnowledgePoint
        {
            get { return _selectedKnowledgePoint; }
            set
            {
                _selectedKnowledgePoint = value;
                // The synthetic "全部" row has Title "全部" and an empty BankKeyId, so it maps to ""
                // (no filter). Any other point maps to its Title. Null also gives "" and skips the
                // reload.
                checkedKnowledgePointID = value != null && (value.Title != "全部" || value.BankKeyId != "") ? value.Title : "";
                RaisePropertyChanged("SelectedKnowledgePoint");
                if (value != null)
                    GetQuetionBank();
            }
        }

        private ObservableCollection<QuestionBankModel> _questionBankList = new ObservableCollection<QuestionBankModel>();
        /// <summary>
        /// 题库列表
        /// </summary>
        public ObservableCollection<QuestionBankModel> QuestionBankList
        {
            get { return _questionBankList; }
            set { _questionBankList = value; }
        }
        private ObservableCollection<QuestionBankModel> _choiceQuestionList = new ObservableCollection<QuestionBankModel>();
        /// <summary>
        /// 已选择的题目
        /// </summary>
        public ObservableCollection<QuestionBankModel> ChoiceQuestionList
        {
            get { return _choiceQuestionList; }
            set { _choiceQuestionList = value; }
        }
        private bool _allChecked;
        public bool AllChecked
        {
            get { return _allChecked; }
            set
            {
                // When every row on the page is chosen the button offers "反选", otherwise "全选".
                _allChecked = value;
                if (value)
                    CheckedContent = "反选";
                else
                    CheckedContent = "全选";
                NotifyPropertyChanged("AllChecked");
            }
        }
        private string _checkedContent = "全选";
        public string CheckedContent
        {
            get { return _checkedContent; }
            set
            {
                _checkedContent = value;
                NotifyPropertyChanged("CheckedContent");
            }
        }
        /// <summary>
        /// lockObj lets only one load fill the lists at a time. isStop asks the running load to
        /// leave its item loop early. task is the most recently started load.
        /// </summary>
        object lockObj = new object();
        bool isStop = false;
        Task task;
        public ChoiceQuestionViewModel()
        {
            Initialization();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialization()
        {
            // Shared by every structure entry, including ones added later. Ticking one records its
            // id and then loads that structure's knowledge points.
            Action<int> checkAction = (id) =>
            {
                checkedStuctID = id;
                GetKnowledgePointByStuctID(id);
            };
            //全部
            QuestionBankStuctList.Add(new QuestionBankStuctModel()
            {
                Id = -1,
                Title = "全部",
                IsChecked = true,
                CheckedAction = checkAction
            });

            Action<int> checkActionQesType = (id) =>
            {
                checkedQueTypeID = id;
                GetQuetionBank();
            };
            QuestionBankConfigQueType.QuesTypeList.Add(new ConfigSetting()
            {
                Code = -1,
                Title = "全部",
                IsChecked = true,
                CheckedAction = checkActionQesType
            });

            Action<int> checkActionConfig = (id) =>
            {
                checkedConfigID = id;
                GetQuetionBank();
            };
            QuestionBankConfigQueType.CognitionList.Add(new ConfigSetting()
            {
                Code = -1,
                Title = "全部",
                IsChecked = true,
                CheckedAction = checkActionConfig
            });

            Action<int> checkActionDiff = (id) =>
            {
                checkedDiffID = id;
                GetQuetionBank();
            };
            QuestionBankConfigQueType.QuestionDifficultys.Add(new ConfigSetting()
            {
                Code = -1,
                Title = "全部",
                IsChecked = true,
                CheckedAction = checkActionDiff
            });

            // The first page is requested at once with every filter at -1, while the structures
            // and configs below are still being fetched.
            GetQuetionBank();
            // The reads block, so they run on a pool thread. Each add is posted to the dispatcher
            // because these ObservableCollections are bound to the UI.
            Task.Factory.StartNew(() =>
            {
                var stuct = TerminalPool.Read<ResultResponseModel<List<QuestionBankStuctModel>>>(TerminalPool.CommandList["GetQuestionStructs"].SetValue());//先给结构和配置设置初始值，然后在获取数据
                // A null response adds nothing, and the list keeps only its "全部" entry.
                if (stuct != null)
                {
                    foreach (var item in stuct.Result)
                    {
                        // Server items get the same callbacks as the local "全部" entries, so
                        // ticking either kind goes through the same path.
                        item.CheckedAction = checkAction;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            QuestionBankStuctList.Add(item);
                        }));
                    }
                }
                var config = TerminalPool.Read<ResultResponseModel<QuestionBankConfigModel>>(TerminalPool.CommandList["GetQuestionConfig"].SetValue());
                if (config != null)
                {
                    foreach (var item in config.Result.QuesTypeList)
                    {
                        item.CheckedAction = checkActionQesType;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { QuestionBankConfigQueType.QuesTypeList.Add(item); }));
                    }
                    foreach (var item in config.Result.CognitionList)
                    {
                        item.CheckedAction = checkActionConfig;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { QuestionBankConfigQueType.CognitionList.Add(item); }));
                    }
                    foreach (var item in config.Result.QuestionDifficultys)
                    {
                        item.CheckedAction = checkActionDiff;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { QuestionBankConfigQueType.QuestionDifficultys.Add(item); }));

                    }
                }
            });
        }
        /// <summary>
        /// 刷新题目结构
        /// </summary>
        public void RefreshStuct()
        {
            // Reloads the structures but adds only ids not already in the list. Existing entries,
            // including "全部", are kept and none are removed.
            Action<int> checkAction = (id) =>
            {
                checkedStuctID = id;
                GetKnowledgePointByStuctID(id);
            };
            Task.Factory.StartNew(() =>
            {
                var stuct = TerminalPool.Read<ResultResponseModel<List<QuestionBankStuctModel>>>(TerminalPool.CommandList["GetQuestionStructs"].SetValue());
                if (stuct != null)
                {
                    foreach (var item in stuct.Result)
                    {
                        if (!QuestionBankStuctList.Any(q => q.Id == item.Id))
                        {
                            item.CheckedAction = checkAction;
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                QuestionBankStuctList.Add(item);
                            }));
                        }
                    }
                }
            });
        }
        /// <summary>
        /// 根据结构ID获取知识点
        /// </summary>
        /// <param name="stuctID"></param>
        private void GetKnowledgePointByStuctID(int stuctID)
        {
            // Choosing "全部" hides the knowledge point panel, drops the point filter and reloads
            // questions directly.
            if (stuctID == -1)
            {
                KnowledgePointVisible = Visibility.Collapsed;
                checkedKnowledgePointID = "";
                GetQuetionBank();
            }
            else
            {
                KnowledgePointVisible = Visibility.Visible;
                // A load still running is flagged to stop. The new task then blocks on lockObj
                // until that load releases it.
                if (task != null && !task.IsCompleted)
                {
                    isStop = true;
                }
                // The task is created and started separately, so the task field already refers to
                // it before it runs.
                task = new Task(new Action(() =>
                {
                    lock (lockObj)
                    {
                        // The clear is posted before the read, so old points vanish while the
                        // request is pending.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            QuestionBankKnowledgePointList.Clear();
                        }));
                        // The structure id is passed as its string form as the command argument.
                        var point = TerminalPool.Read<ResultResponseModel<List<QuestionBankKnowledgeModel>>>(TerminalPool.CommandList["GetQuestionKnowledge"].SetValue(stuctID.ToString()));
                        if (point != null && !isStop)
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // The "全部" row takes its count from the matching structure. First
                                // throws if stuctID is not in QuestionBankStuctList.
                                QuestionBankKnowledgePointList.Add(new QuestionBankKnowledgeModel()
                                {
                                    BankKeyId = "",
                                    Title = "全部",
                                    QuestionCount = QuestionBankStuctList.First(x => x.Id == stuctID).QuestionCount,
                                });
                                // The backing field is set so the setter does not reload here.
                                // For a real structure, this task reloads the question list once
                                // all points are added. If the read fails or is stopped, the list
                                // is not refreshed.
                                _selectedKnowledgePoint = QuestionBankKnowledgePointList[0];
                                RaisePropertyChanged("SelectedKnowledgePoint");
                            }));
                            // Points are posted one by one, and the stop flag is checked between
                            // them.
                            foreach (var item in point.Result)
                            {
                                if (isStop)
                                {
                                    break;
                                }
                                Application.Current.Dispatcher.BeginInvoke(new Action(() => { QuestionBankKnowledgePointList.Add(item); }));
                            }
                            // The "全部" row was just selected, so the filter is reset to match.
                            // FillQuetionBank is called directly: the task already holds the lock,
                            // and GetQuetionBank would start yet another task.
                            if (!isStop)
                            {
                                checkedKnowledgePointID = "";
                                FillQuetionBank();
                            }
                        }
                        // Cleared before the lock is released, so the next waiting load starts
                        // with the flag off.
                        isStop = false;
                    }
                }));
                task.Start();
            }
        }
        /// <summary>
        /// 获取题库列表
        /// </summary>
        public void GetQuetionBank()
        {
            // Each filter change, sort, keyword search and the initial load comes through here.
            // The previous load is asked to stop rather than waited for.
            if (task != null && !task.IsCompleted)
            {
                isStop = true;
            }
            task = new Task(new Action(() =>
            {
                lock (lockObj)
                {
                    // Runs on a pool thread under the lock. The dispatcher calls inside do the UI
                    // work.
                    FillQuetionBank();
                    isStop = false;
                }
            }));
            task.Start();
        }
        /// <summary>
        /// 填充题目列表
        /// </summary>
        private void FillQuetionBank()
        {
            try
            {
                IsNoDataVisibility = Visibility.Collapsed;
                // Positional arguments: structure, question type, cognition, knowledge point,
                // keyword, sort, page index, page size 10, difficulty. Keyword is null until the
                // user types.
                var que = GetDataList<ResultResponseModel<QuestionBankReceiveModel>>("GetQuestionBankPageList", new string[] { checkedStuctID + "", checkedQueTypeID + "", checkedConfigID + "", checkedKnowledgePointID, Keyword, Sort + "", PageIndex + "", "10", checkedDiffID + "" }, null);
                // A null response leaves the previous page on screen.
                if (que != null)
                {
                    // The clear uses the blocking Invoke, like each add below, so the clear always
                    // lands before the first item of this page.
                    Application.Current.Dispatcher.Invoke(new Action(() => { QuestionBankList.Clear(); }));
                    // Both branches store the total. "No data" shows only when the total is 0, so
                    // an empty page with a total of, say, 25 keeps it hidden.
                    if (que.Result.Items.Any())
                    {
                        TotalCount = que.Result.TotalCount;
                        IsNoDataVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        TotalCount = que.Result.TotalCount;
                        IsNoDataVisibility = TotalCount == 0 ? Visibility.Visible : Visibility.Collapsed;
                    }
                    // The pager gets the count on the UI thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { pageChangeAction?.Invoke(TotalCount); }));
                    // Numbers restart at 1 on every page, giving 1 to 10 for a full page.
                    int num = 0;
                    foreach (var item in que.Result.Items)
                    {
                        if (isStop)
                        {
                            break;
                        }
                        // Matching is by Id, so a question chosen on another page or filter stays
                        // ticked when it is loaded again.
                        if (ChoiceQuestionList.Any(q => q.Id == item.Id))
                        {//是否已选择
                            item.IsChoice = true;
                        }
                        num++;
                        item.QuestionModel.Num = num;
                        // Each row carries the shared ChoiceCommand, so its checkbox can update
                        // ChoiceQuestionList.
                        item.ChoiceCommand = ChoiceCommand;
                        int n = 0;
                        //显示序号
                        foreach (var option in item.QuestionModel.Options)
                        {
                            // The label head comes from the option's position n. The answer head
                            // comes from Order-1. Example: option at position 0 with Order 1 and a
                            // matching answer Order 1 both use QuestionOptionHead[0].
                            option.OptionTitle = string.Format("{0}  {1}", GlobalVariable.QuestionOptionHead[n], option.Title);
                            foreach (var answer in item.AnswerModel.OptionAnswers)
                            {
                                // IsAnswer is overwritten for each answer compared until one
                                // matches. It ends true on a match and false otherwise. With no
                                // OptionAnswers it is left unchanged.
                                bool isAnswer = answer.Order == option.Order;
                                option.IsAnswer = isAnswer;
                                if (isAnswer)
                                {
                                    // AnswerContent grows by one head and a space per matched
                                    // option, for example two matched options give two heads.
                                    item.AnswerContent += GlobalVariable.QuestionOptionHead[answer.Order - 1] + " ";
                                    break;
                                }
                            }
                            n++;
                        }
                        //判断显示
                        if (item.QuestionType == CubeQuestionPatternEnum.判断题)
                        {
                            // JudgeAnswer 1 appends "正确". Any other value appends "错误".
                            item.AnswerContent += item.AnswerModel.JudgeAnswer == 1 ? "正确" : "错误";
                        }
                        if (!string.IsNullOrEmpty(item.Analysis))
                        {
                            item.AnswerContent += "\n" + item.Analysis;
                        }
                        // The blocking Invoke keeps items in page order, and each item is on
                        // screen before the stop flag is checked again.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            QuestionBankList.Add(item);
                        }));
                    }
                    // True when no row is unchosen, which also makes it true for an empty page. It
                    // is computed even after a stopped loop.
                    AllChecked = !QuestionBankList.Any(q => !q.IsChoice);
                }
            }
            catch (Exception ex)
            {
                log4net.LogManager.GetLogger("Error").Error(ex.Message, ex);
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="isChecked"></param>
        public void AllUnChecked(bool isChecked)
        {
            foreach (var questionModel in QuestionBankList)
            {
                questionModel.IsChoice = isChecked;
                if (isChecked)
                {
                    if (!ChoiceQuestionList.Any(q => q.Id == questionModel.Id))
                    {
                        // The chosen-list entry gets RemoveCommand, so it can remove itself from
                        // the side list.
                        questionModel.RemoveCommand = RemoveCommand;
                        ChoiceQuestionList.Add(questionModel);
                    }
                }
                else
                {
                    // Matching is by Id, so the stored instance is removed even if it was loaded
                    // from an earlier page.
                    var q = ChoiceQuestionList.FirstOrDefault(q1 => q1.Id == questionModel.Id);
                    if (q != null)
                    {
                        ChoiceQuestionList.Remove(q);
                    }
                }
            }
        }

        #region Commands
        RelayCommand _sortCommand = null;
        public ICommand SortCommand
        {
            get
            {
                if (_sortCommand == null)
                {
                    _sortCommand = new RelayCommand((param) =>
                    {
                        if (param != null)
                        {
                            // Any other string, or a non-string parameter, does nothing.
                            string sortType = param as string;
                            if (!string.IsNullOrEmpty(sortType))
                            {
                                switch (sortType)
                                {
                                    case "date":
                                        Sort = Sort == 0 ? 1 : 0;
                                        GetQuetionBank();
                                        break;
                                    case "count":
                                        Sort = Sort == 2 ? 3 : 2;
                                        GetQuetionBank();
                                        break;
                                }
                            }
                        }
                    });

                }
                return _sortCommand;
            }

        }
        RelayCommand _keywordSearchCommand = null;
        public ICommand KeywordSearchCommand
        {
            get
            {
                if (_keywordSearchCommand == null)
                {
                    _keywordSearchCommand = new RelayCommand((param) =>
                    {
                        GetQuetionBank();
                    });
                }
                return _keywordSearchCommand;
            }
        }
        RelayCommand _choiceCommand = null;
        public ICommand ChoiceCommand
        {
            get
            {
                if (_choiceCommand == null)
                {
                    // Reads the row's IsChoice as the state to apply. Duplicates are blocked by
                    // Id, and removal looks the entry up by Id.
                    _choiceCommand = new RelayCommand((param) =>
                    {
                        if (param != null)
                        {
                            QuestionBankModel questionModel = param as QuestionBankModel;
                            if (questionModel.IsChoice)
                            {
                                if (!ChoiceQuestionList.Any(q => q.Id == questionModel.Id))
                                {
                                    questionModel.RemoveCommand = RemoveCommand;
                                    ChoiceQuestionList.Add(questionModel);
                                }
                            }
                            else
                            {
                                var q = ChoiceQuestionList.FirstOrDefault(q1 => q1.Id == questionModel.Id);
                                if (q != null)
                                {
                                    ChoiceQuestionList.Remove(q);
                                }
                            }
                            // Recomputed after every single toggle, so the 全选/反选 text follows the
                            // current page.
                            AllChecked = !QuestionBankList.Any(q => !q.IsChoice);
                        }
                    });
                }
                return _choiceCommand;
            }
        }
        RelayCommand _removeCommand = null;
        public ICommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    // Removes the passed entry from the chosen list. It also unticks the row with
                    // the same Id if that row is on the current page.
                    _removeCommand = new RelayCommand((param) =>
                    {
                        if (param != null)
                        {
                            QuestionBankModel questionModel = param as QuestionBankModel;
                            if (ChoiceQuestionList.Contains(questionModel))
                            {
                                ChoiceQuestionList.Remove(questionModel);
                            }
                            var q = QuestionBankList.FirstOrDefault(q1 => q1.Id == questionModel.Id);
                            if (q != null)
                            {
                                q.IsChoice = false;
                            }
                        }
                    });
                }
                return _removeCommand;
            }
        }
        RelayCommand _sureChoiceCommand = null;
        public ICommand SureChoiceCommand
        {
            get
            {
                if (_sureChoiceCommand == null)
                {
                    _sureChoiceCommand = new RelayCommand((param) =>
                    {
                        // The parameter is the dialog window. Anything else leaves win null, and
                        // no window is closed.
                        Window win = param as Window;
                        // Each chosen question becomes one OutChoiceQueModel, in the order it was
                        // chosen.
                        List<OutChoiceQueModel> resultList = new List<OutChoiceQueModel>();
                        foreach (var item in ChoiceQuestionList)
                        {
                            OutChoiceQueModel queModel = new OutChoiceQueModel();
                            queModel.keyid = item.Id;
                            queModel.type = item.QuestionType;
                            queModel.bankquestitle = item.QuestionModel.Title;
                            if (!string.IsNullOrWhiteSpace(item.QuestionModel.Title_Imgs))
                            {
                                // Image lists are comma-separated strings and are split into
                                // arrays. Blank values leave the array unset.
                                queModel.quesimgs = item.QuestionModel.Title_Imgs?.Split(',');
                            }
                            // A null analysis becomes "". CRLF line breaks become <br/> for the
                            // web page.
                            queModel.analysis = (item.Analysis ?? "").Replace("\r\n", "<br/>");
                            queModel.cognition = (int)item.Cognition;
                            // Added before its options are filled. The list holds the same object,
                            // so the options still appear in the JSON.
                            resultList.Add(queModel);
                            if (item.QuestionType == CubeQuestionPatternEnum.判断题)
                            {
                                // True/false questions get two fixed options. JudgeAnswer 1 marks
                                // value 1 as the answer, JudgeAnswer 0 marks value 0, and any
                                // other value marks neither.
                                queModel.items.Add(new OutOption() { value = 1, isanswer = item.AnswerModel.JudgeAnswer == 1 });
                                queModel.items.Add(new OutOption() { value = 0, isanswer = item.AnswerModel.JudgeAnswer == 0 });
                            }
                            else
                            {
                                foreach (var option in item.QuestionModel.Options)
                                {
                                    // Each option gets a fresh Guid tid on every confirm. IsAnswer
                                    // is the value computed in FillQuetionBank.
                                    OutOption oModel = new OutOption()
                                    {
                                        tid = Guid.NewGuid().ToString(),
                                        optiontitle = option.Title,
                                        isanswer = option.IsAnswer
                                    };
                                    if (!string.IsNullOrWhiteSpace(option.Images))
                                    {
                                        oModel.optionimgs = option.Images?.Split(',');
                                    }
                                    queModel.items.Add(oModel);
                                }
                            }
                        }
                        // The window closes before the JSON is built and delivered.
                        win?.Close();
                        string result = JsonConvert.SerializeObject(resultList);
                        //题目选择 回调
                        if (choiceQuesJsonAction != null)
                        {
                            choiceQuesJsonAction?.Invoke(result);
                        }
                        else
                        {
                            TestAndExerciseWebBrower.ResultChoiceQuestion(result);
                        }
                    });
                }
                return _sureChoiceCommand;
            }
        }

        #endregion
    }
}
