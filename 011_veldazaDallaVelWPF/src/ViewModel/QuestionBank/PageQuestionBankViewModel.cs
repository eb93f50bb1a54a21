/*
 * Backs the question-bank page. It holds the filter state: structure, knowledge point, question
 * type, cognition, difficulty, keyword, sort and page. It fills the category lists and reloads the
 * paged question list when a filter entry is checked, a sort or search command runs, or the page
 * refreshes. Filter entries carry CheckedAction delegates that store the chosen id and then call
 * GetQuetionBank, or for structures GetKnowledgePointByStuctID, which loads the structure's
 * knowledge points before the questions. Server calls go through TerminalPool, and collection
 * changes made from background tasks are posted to the UI dispatcher. Loaders share one task
 * field, a lock and an isStop flag so that a newer load ends the older one's loop.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.View;
using veldaza.DallaVel.WPF.View.Dialogs;
using veldaza.DallaVel.WPF.View.QuestionBank;
using veldaza.Communication;
using veldaza.Transmission;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
namespace veldaza.DallaVel.WPF.ViewModel.QuestionBank
{
    /// <summary>
    /// 我的题库
    /// </summary>
    public class PageQuestionBankViewModel : BaseViewModel
    {
        /// <summary>
        /// Each new instance runs Initialization at once, so construction starts the first question
        /// load and the background fetch of structures and configuration.
        /// </summary>
        public PageQuestionBankViewModel()
        {
            Initialization();
        }
        /// <summary>
        /// Resets the id filters to -1, the knowledge-point filter to empty and PageIndex to 0, so
        /// the first load asks for everything; Keyword and Sort keep their current values.
        /// </summary>
        public void Initialization()
        {
            this.PageIndex = 0;
            this.checkedStuctID = -1;
            this.checkedKnowledgePointID = "";
            this.checkedQueTypeID = -1;
            this.checkedConfigID = -1;
            checkedQueTypeID = -1;
            checkedDiffID = -1;
            // Clearing first puts each "全部" entry at index 0 of the structure, question type and
            // cognition lists, ahead of the server items appended later.
            this.QuestionBankStuctList.Clear();
            this.KnowledgePointVisible = Visibility.Collapsed;
            this.QuestionBankConfigQueType.QuesTypeList.Clear();
            this.QuestionBankConfigQueType.CognitionList.Clear();

            // Checking a structure stores its id and hands over to GetKnowledgePointByStuctID; an
            // id of -1 also empties the knowledge-point filter through the checkedStuctID setter.
            var checkAction = new Action<int>((id) =>
            {
                checkedStuctID = id;
                GetKnowledgePointByStuctID(id);
            });
            QuestionBankStuctList.Add(new QuestionBankStuctModel()
            { Id = -1, Title = "全部", IsChecked = true, CheckedAction = checkAction });

            // Question type, cognition and difficulty entries each get their own delegate, which
            // stores the code in its filter field and reloads the question list right away; -1 is
            // the code of each "全部" entry.
            var checkActionQesType = new Action<int>((id) =>
            {
                checkedQueTypeID = id;
                GetQuetionBank();
            });
            QuestionBankConfigQueType.QuesTypeList.Add(new ConfigSetting()
            { Code = -1, Title = "全部", IsChecked = true, CheckedAction = checkActionQesType });

            var checkActionConfig = new Action<int>((id) =>
            {
                checkedConfigID = id;
                GetQuetionBank();
            });
            QuestionBankConfigQueType.CognitionList.Add(new ConfigSetting()
            { Code = -1, Title = "全部", IsChecked = true, CheckedAction = checkActionConfig });

            var checkActionDiff = new Action<int>((id) =>
            {
                checkedDiffID=id;
                GetQuetionBank();
            });
            QuestionBankConfigQueType.QuestionDifficultys.Add(new ConfigSetting()
            { Code = -1, Title = "全部", IsChecked = true, CheckedAction = checkActionDiff });
            // The first question load runs with the fresh -1 filters and does not wait for the
            // structure or config lists, which arrive from the task below.
            GetQuetionBank();

            // The fetches run on a pool thread, and each received item gets its CheckedAction
            // there. Its insertion into the bound collection is posted to the dispatcher, so these
            // inserts happen on the UI thread.
            Task.Factory.StartNew(() =>
            {
                //获取题库结构
                var queStructResult = TerminalPool.Read<ResultResponseModel<List<QuestionBankStuctModel>>>(TerminalPool.CommandList["GetQuestionStructs"].SetValue());
                // A null response leaves only the "全部" structure entry in place; the config
                // request is still sent afterwards.
                if(queStructResult!=null)
                {
                    foreach (var item in queStructResult.Result)
                    {
                        item.CheckedAction = checkAction;
                        // BeginInvoke queues the adds without blocking and in loop order, so
                        // structures appear after "全部" in the order the server returned them.
                        App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            item.EditorCommand = EditorCommand;
                            item.DeleteCommand = DeleteCommand;
                            QuestionBankStuctList.Add(item);
                        }));
                    }
                }
                //获取题库配置
                var queCofigResult = TerminalPool.Read<ResultResponseModel<QuestionBankConfigModel>>(TerminalPool.CommandList["GetQuestionConfig"].SetValue());
                // Each of the three config lists from the response gets its matching check
                // delegate. Its items are then appended to the view model's own
                // QuestionBankConfigModel, so the bound instance is kept rather than replaced.
                if (queCofigResult != null)
                {
                    foreach (var item in queCofigResult.Result.QuesTypeList)
                    {
                        item.CheckedAction = checkActionQesType;
                        App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            QuestionBankConfigQueType.QuesTypeList.Add(item);
                        }));
                    }
                    foreach (var item in queCofigResult.Result.CognitionList)
                    {
                        item.CheckedAction = checkActionConfig;
                        App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            QuestionBankConfigQueType.CognitionList.Add(item);
                        }));
                    }
                    foreach (var item in queCofigResult.Result.QuestionDifficultys)
                    {
                        item.CheckedAction = checkActionDiff;
                        App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            QuestionBankConfigQueType.QuestionDifficultys.Add(item);
                        }));
                    }
                }
            });
           
        }

        /// <summary>刷新题库结构</summary>
        public void RefreshStuct()
        {
            // Rebuilds only the structure list: first a new checked "全部" entry, then the server's
            // structures from a pool thread. The filter fields are not touched, so checkedStuctID
            // keeps whatever was chosen before.
            var checkAction = new Action<int>((id) =>
            {
                checkedStuctID = id;
                GetKnowledgePointByStuctID(id);
            }); 
            // The clear and the "全部" add happen synchronously here, before the task starts, so the
            // items the task queues land after the new "全部" entry.
            QuestionBankStuctList.Clear();
            QuestionBankStuctList.Add(new QuestionBankStuctModel()
            { Id = -1, Title = "全部", IsChecked = true, CheckedAction = checkAction });
            Task.Factory.StartNew(() =>
            {
                //获取题库结构
                var queStructResult = TerminalPool.Read<ResultResponseModel<List<QuestionBankStuctModel>>>(TerminalPool.CommandList["GetQuestionStructs"].SetValue());
                if (queStructResult != null)
                {
                    foreach (var item in queStructResult.Result)
                    {
                        item.EditorCommand = EditorCommand;
                        item.DeleteCommand = DeleteCommand;
                        item.CheckedAction = checkAction;
                        App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            QuestionBankStuctList.Add(item);
                        }));
                    }
                }
            });
        }

        #region Property
        /// <summary>
        /// -1 means no structure is chosen. Setting it to -1 also empties checkedKnowledgePointID,
        /// so a point from an earlier structure cannot stay in the query.
        /// </summary>
        private int _checkedStuctID = -1;
        private int checkedStuctID
        {
            get { return _checkedStuctID; }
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
        /// Holds the Title of the selected knowledge point, not its BankKeyId (see
        /// SelectedKnowledgePoint); empty means no knowledge-point filter.
        /// </summary>
        private string checkedKnowledgePointID { get; set; } = "";

        /// <summary>
        /// -1 is the "全部" code for the question type, difficulty and cognition filters;
        /// checkedConfigID is set by the cognition list's delegate.
        /// </summary>
        private int checkedQueTypeID { get; set; } = -1;

        private int checkedDiffID { get; set; } = -1;

        private int checkedConfigID { get; set; } = -1;
        /// <summary>
        /// Sent as-is with each load. Only Initialization and KeywordSearchCommand reset it to 0
        /// here, and its setter raises no change notification.
        /// </summary>
        public int PageIndex { get; set; }
        /// <summary>
        /// Called on the dispatcher with TotalCount after each load that got a response; it may
        /// stay null because the call is null-conditional.
        /// </summary>
        public Action<int> pageChangeAction { get; set; }



        /// <summary>
        /// Visible only while a structure other than "全部" is chosen; GetKnowledgePointByStuctID
        /// sets it.
        /// </summary>
        private Visibility _knowledgePointVisible = Visibility.Collapsed;
        public Visibility KnowledgePointVisible
        {
            get
            {
                return _knowledgePointVisible;
            }
            set
            {
                _knowledgePointVisible = value;
                RaisePropertyChanged("KnowledgePointVisible");
            }
        }

        /// <summary>
        /// Sort code sent with each load. SortCommand toggles it between 0 and 1 for "date" and
        /// between 2 and 3 for "count".
        /// </summary>
        private int _sort = 0;
        public int Sort
        {
            get { return _sort; }
            set
            {
                _sort = value;
                RaisePropertyChanged("Sort");
            }
        }
        /// <summary>
        /// Sent with each load exactly as it stands, and may be null before any text is entered.
        /// Changing it does not reload; KeywordSearchCommand does.
        /// </summary>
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
        /// Lazily created shared instance: the first get constructs one, which runs Initialization.
        /// The setter can replace it, and the next get after setting null builds a fresh one.
        /// </summary>
        public static PageQuestionBankViewModel _instance = null;
        public static PageQuestionBankViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PageQuestionBankViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }


        /// <summary>
        /// Total from the server's last response, passed to pageChangeAction. It keeps its old
        /// value when a load returns null or throws before it is set.
        /// </summary>
        private int _totalCount = 0;
        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }
        /// <summary>
        /// 题库结构列表
        /// </summary>
        private ObservableCollection<QuestionBankStuctModel> _questionBankStuctList = new ObservableCollection<QuestionBankStuctModel>();

        /// <summary>
        /// Index 0 is the "全部" entry with Id -1. GetKnowledgePointByStuctID and the question delete
        /// look structures up here by Id to read or update QuestionCount.
        /// </summary>
        public ObservableCollection<QuestionBankStuctModel> QuestionBankStuctList
        {
            get { return _questionBankStuctList; }
            set { _questionBankStuctList = value; }
        }

        /// <summary>
        /// 题库知识点列表
        /// </summary>
        private ObservableCollection<QuestionBankKnowledgeModel> _questionBankKnowledgePointList = new ObservableCollection<QuestionBankKnowledgeModel>();

        /// <summary>
        /// Filled by GetKnowledgePointByStuctID with a "全部" entry first and then the server's
        /// points; that first entry is the one selected once loading ends.
        /// </summary>
        public ObservableCollection<QuestionBankKnowledgeModel> QuestionBankKnowledgePointList
        {
            get { return _questionBankKnowledgePointList; }
            set { _questionBankKnowledgePointList = value; }
        }

        /// <summary>
        /// 题库配置问题类型
        /// </summary>
        private QuestionBankConfigModel _questionBankConfigQueType = new QuestionBankConfigModel();

        /// <summary>
        /// Its three lists each start with a "全部" entry of code -1, and server items are appended
        /// in place rather than the model being replaced.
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

        #endregion
        /// <summary>
        /// Serialises the loader tasks: a new task waits here until the one before it has left its
        /// lock block.
        /// </summary>
        private object lockObj = new object();
        private QuestionBankKnowledgeModel _selectedKnowledgePoint;
        /// <summary>
        /// 选中的知识点
        /// </summary>
        public QuestionBankKnowledgeModel SelectedKnowledgePoint
        {
            get
            {
                return _selectedKnowledgePoint;
            }
            set
            {
                _selectedKnowledgePoint = value;
                // The "全部" entry with an empty BankKeyId clears the filter, and any other point
                // filters by its Title. A null value clears the filter without reloading.
                checkedKnowledgePointID = value == null || (value.Title == "全部" && value.BankKeyId == "") ? "" : value.Title;
                RaisePropertyChanged("SelectedKnowledgePoint");
                if (value!=null)
                {
                    GetQuetionBank();
                }
            }
        }

		
		private ObservableCollection<QuestionBankModel> _questionBankList = new ObservableCollection<QuestionBankModel>();

        public ObservableCollection<QuestionBankModel> QuestionBankList
        {
            get { return _questionBankList; }
            set { _questionBankList = value; }
        }

        /// <summary>
        /// Both loaders share this task field and lockObj. Starting a new one while this task is
        /// still running sets isStop, so the running loop breaks. Each task clears isStop as it
        /// takes the lock, so a stop meant for the task before it does not reach it.
        /// </summary>
        Task task;
        /// <param name="stuctID">父节点id</param>
        private void GetKnowledgePointByStuctID(int stuctID)
        {
            // -1 is the "全部" structure: the knowledge-point panel hides and the questions reload
            // at once with no point filter. Any other id shows the panel and loads that
            // structure's points on a new task, which then triggers the question load.
            if (stuctID==-1)
            {
                this.KnowledgePointVisible = Visibility.Collapsed;
                checkedKnowledgePointID = "";
                GetQuetionBank();
            }
            else
            {
                this.KnowledgePointVisible = Visibility.Visible;
                // Setting isStop asks the previous loader to leave its loop; the new task still
                // waits on lockObj until that one finishes.
                if (task!=null&&!task.IsCompleted)
                {
                    isStop = true;
                }
                // The task is created and started in separate steps, so the task field already
                // refers to this task before it can run.
                task = new Task(() =>
                {

                    lock (lockObj)
                    {
                        isStop = false;
                        // This clear is queued before any adds from this task, so the dispatcher
                        // empties the list first.
                        App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            QuestionBankKnowledgePointList.Clear();
                        }));
                        // The structure id is the only argument. If the response is null or a stop
                        // arrives during the read, the list is left empty and nothing is selected,
                        // so this task triggers no question load.
                        var queKnowledgeResult = TerminalPool.Read<ResultResponseModel<List<QuestionBankKnowledgeModel>>>(TerminalPool.CommandList["GetQuestionKnowledge"].SetValue(stuctID.ToString()));
                        if (queKnowledgeResult != null && !isStop)
                        {
                            App.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // The "全部" point shows the structure's own QuestionCount. First
                                // requires a structure with this id to be in QuestionBankStuctList
                                // when the dispatcher runs this.
                                QuestionBankKnowledgePointList.Add(new QuestionBankKnowledgeModel()
                                {
                                    BankKeyId = "",
                                    Title = "全部",
                                    QuestionCount = QuestionBankStuctList.First(x => x.Id == stuctID).QuestionCount
                                });
                            }));

                            foreach (var item in queKnowledgeResult.Result)
                            {
                                // Checked between items, so a stop ends the loop, but points
                                // already queued are still added.
                                if (isStop)
                                {
                                    break;
                                }
                                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    QuestionBankKnowledgePointList.Add(item);
                                }));
                            }
                            App.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Selecting the "全部" entry runs the SelectedKnowledgePoint setter,
                                // which clears the knowledge-point filter and calls
                                // GetQuetionBank. This is how a category click also reloads the
                                // question list. It comes after the points: that load stops this
                                // loop if it is still running.
                                SelectedKnowledgePoint = QuestionBankKnowledgePointList[0];
                            }));
                        }
                    }

                });
                task.Start();
            }
        }

       
        /// <summary>
        /// 获取题目列表
        /// </summary>
        public void GetQuetionBank()
        {
            // Entry point for each question reload. It only schedules FillQuetionBank on a new
            // task and returns, so callers never wait for the list. The filter fields are read
            // when that task runs, not when this method is called.
            if (task != null && !task.IsCompleted)
            {
                isStop = true;
            }
            task = new Task(() =>
            {
                
                    lock (lockObj)
                    {
                        // Cleared under the lock, after any older task has released it, so this
                        // task's loop starts unstopped.
                        isStop = false;

                        FillQuetionBank();


                }
            });
            task.Start();
        }

        private bool isStop = false;
        /// <summary>
        /// Runs on a loader task that holds lockObj. It reads the current filters, asks the server
        /// for one page, replaces QuestionBankList and builds each item's answer text before adding
        /// the item.
        /// </summary>
        private  void FillQuetionBank()
        {      
            try
            {
                IsNoDataVisibility = Visibility.Collapsed;
                // Argument order: structure id, question type, cognition id, knowledge-point
                // title, keyword, sort, PageIndex, the literal "10", difficulty id. With nothing
                // chosen this sends "-1", "-1", "-1", "", the keyword, "0", "0", "10", "-1".
                var result = GetDataList<ResultResponseModel<QuestionBankReceiveModel>>("GetQuestionBankPageList", 
                new string[] { checkedStuctID.ToString(), checkedQueTypeID.ToString(), checkedConfigID.ToString(), checkedKnowledgePointID, Keyword,
            Sort.ToString(),PageIndex.ToString(),"10",checkedDiffID.ToString()});
                // A null result leaves the previous list, TotalCount and paging as they were.
                if (result != null)
                {
		            // Invoke waits for the UI thread, so the old page is gone before TotalCount
		            // and the new items are set.
		            App.Current.Dispatcher.Invoke(new Action(() =>
                        {
                         QuestionBankList.Clear();
                        }));
                    // TotalCount always comes from the server. The no-data view shows only when
                    // the server reports no questions at all.
                    if (result.Result.Items.Any())
                    {
                        TotalCount = result.Result.TotalCount;
                        IsNoDataVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        TotalCount = result.Result.TotalCount;
                        IsNoDataVisibility = TotalCount == 0 ? Visibility.Visible : Visibility.Collapsed;
                    }
                    
                        // Posted with BeginInvoke, so pageChangeAction may run while items are
                        // still being added below.
                        App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            pageChangeAction?.Invoke(TotalCount);
                        }));
                    // k numbers the items from 1 within this page, so the first item of every page
                    // gets Num 1.
                    int k = 0;                 
                    foreach (var item in result.Result.Items)
                    {
                        if (isStop)
                        {
                            break;
                        }
                        k++;
                        item.QuestionModel.Num = k;
                        item.EditorCommand = EditorCommand;
                        item.DeleteCommand = DeleteCommand;
                        // k1 is the option's position and picks its label. The answer label below
                        // uses the answer's Order instead, as Order - 1. For example, an answer
                        // with Order 3 matches the option whose Order is 3 and appends head[2]
                        // plus a space to AnswerContent.
                        var k1=0;
                        foreach (var op in item.QuestionModel.Options)
                        {
                            op.OptionTitle = string.Format("{0}  {1}", GlobalVariable.QuestionOptionHead[k1], op.Title);
                            // The inner loop stops at the first answer whose Order equals this
                            // option's, and IsAnswer then stays true. Without a match it holds
                            // false from the last comparison, and with no answers it keeps its
                            // previous value.
                            foreach (QuesAnswer oa in item.AnswerModel.OptionAnswers)
                            {
                                var isAnswer = oa.Order == op.Order;
                                op.IsAnswer = isAnswer;
                                if (isAnswer)
                                {
                                    item.AnswerContent += GlobalVariable.QuestionOptionHead[oa.Order - 1] + " ";
                                    break;
                                }

                            }
                            k1++;
                        }
                        // Judgement questions add 正确 when JudgeAnswer is 1 and 错误 for any other
                        // value, after any option letters.
                        if (item.QuestionType == CubeQuestionPatternEnum.判断题)
                        {
                            item.AnswerContent += item.AnswerModel.JudgeAnswer == 1 ? "正确" : "错误";
                        }
                        // A non-empty analysis goes on its own line after the answer letters or
                        // judgement word.
                        if(!string.IsNullOrEmpty(item.Analysis))
                        {
                            item.AnswerContent += "\n"+item.Analysis;
                        }
                    
                        // Each item is added synchronously, after the Clear above has run.
                        App.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            QuestionBankList.Add(item);
                        }));
                    }   
                }
            }
            catch (Exception ex)
            {
                // Any exception ends this load and is only logged, so the task completes and the
                // next loader can take the lock; items already added stay in the list.
                ILog log = log4net.LogManager.GetLogger("Error");
                //记录日志
                log.Error(ex.Message, ex);
            }

        }

        /// <summary>
        /// Reloads structures and questions while keeping the current filters, page and sort.
        /// RefreshStuct re-adds a checked "全部" entry but does not reset checkedStuctID.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            RefreshStuct();
            GetQuetionBank();
        }

        /// <summary>
        /// After the modal import window closes, the structure list is rebuilt inside the command
        /// with a blocking server read, and then the questions reload; the filters are left as they
        /// were.
        /// </summary>
        private RelayCommand _importQuestionCommand = null;
        public ICommand ImportQuestionCommand
        {
            get
            {
                if (_importQuestionCommand == null)
                {
                    _importQuestionCommand = new RelayCommand((param) =>
                    {
                        //打开导入文件窗口
                        var importQuestionWindow = new ImportQuestionWindow();
                        importQuestionWindow.ShowDialog();
                        //刷新页面
                        QuestionBankStuctList.Clear();
                        var checkAction = new Action<int>((id) =>
                        {
                            checkedStuctID = id;
                            GetKnowledgePointByStuctID(id);
                        });
                        QuestionBankStuctList.Add(new QuestionBankStuctModel()
                        { Id = -1, Title = "全部", IsChecked = true, CheckedAction = checkAction });


                        var queStructResult = TerminalPool.Read<ResultResponseModel<List<QuestionBankStuctModel>>>(TerminalPool.CommandList["GetQuestionStructs"].SetValue());
                        if (queStructResult != null)
                        {
                            foreach (var item in queStructResult.Result)
                            {
                                item.EditorCommand = EditorCommand;
                                item.DeleteCommand = DeleteCommand;
                                item.CheckedAction = checkAction;
                                QuestionBankStuctList.Add(item);
                            }
                        }
                        GetQuetionBank();

                    });
                }
                return _importQuestionCommand;
            }
        }

        /// <summary>
        /// Ignores null, non-string and unknown parameters. "date" flips between 0 and 1 and
        /// "count" between 2 and 3: from Sort 0, "count" gives 2 and again gives 3, and "date" from
        /// 3 gives 0.
        /// </summary>
        private RelayCommand _sortCommand = null;
        public ICommand SortCommand
        {
            get
            {
                if (_sortCommand == null)
                {
                    _sortCommand = new RelayCommand((param) =>
                    {
                        if (param == null)
                        {
                            return;
                        }
                        string paramStr = param as string;
                        if (!string.IsNullOrEmpty(paramStr))
                        {
                            switch (paramStr)
                            {
                                case "date":
                                    Sort = Sort == 0 ? 1 : 0;
                                    GetQuetionBank();
                                    break;
                                case "count":
                                    Sort = Sort == 2 ? 3 : 2;
                                    GetQuetionBank();
                                    break;
                                default:
                                    break;
                            }
                        }
                    });
                }
                return _sortCommand;
            }
        }

        /// <summary>
        /// Starts a keyword search from page 0; the search text is read from Keyword when the load
        /// runs.
        /// </summary>
        private RelayCommand _keywordSearchCommand = null;
        public ICommand KeywordSearchCommand
        {
            get
            {
                if (_keywordSearchCommand == null)
                {
                    _keywordSearchCommand = new RelayCommand((param) =>
                    {
                        PageIndex = 0;
                        GetQuetionBank();

                    });
                }
                return _keywordSearchCommand;
            }
        }
        /// <summary>
        /// One command shared by question, structure and knowledge-point items, told apart by
        /// parameter type. A question opens the modal editor, and nothing reloads here afterwards.
        /// A structure is renamed only when the dialog returns true and the server reports Success,
        /// and only then does the local Title change.
        /// </summary>
        private RelayCommand _editorCommand = null;
        public ICommand EditorCommand
        {
            get
            {
                if (_editorCommand == null)
                {
                    _editorCommand = new RelayCommand((param) =>
                    {
                        if (param == null)
                            return;
                        if (param is QuestionBankModel)
                        {
                            #region 编辑题目
                            var questionModel = param as QuestionBankModel;

                            var editorQuestionWindow = new EditorQuestionWindow(questionModel);
                            editorQuestionWindow.ShowDialog();
                            #endregion
                        }
                        else if (param is QuestionBankStuctModel)
                        {
                            #region 编辑分类名称
                            var questionModel = param as QuestionBankStuctModel;
                            var renameWindow = new CommonRenameWindow(questionModel.Title, "编辑分类", "名称");
                            renameWindow.ShowDialog();
                            if (renameWindow.DialogResult == true)
                            {
                                var reMarkName = renameWindow.model.Name;
                                var opr = new OprStructModel();
                                opr.Id = questionModel.Id;
                                opr.Title = reMarkName;
                                // The log arguments use the title from before the rename, since
                                // Title is only updated in the callback.
                                TerminalPool.AsyncRead<ResultResponseModel<object>>(TerminalPool.CommandList["UpdateStruct"].SetValue(null, opr).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的题库", questionModel.Title, string.Empty, string.Empty), iar =>
                                {
                                    // The callback receives the IAsyncResult of a delegate
                                    // BeginInvoke; casting it to AsyncResult recovers that
                                    // delegate, so EndInvoke yields the response.
                                    var asyncResult = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                                    TerminalPool.OnRead<ResultResponseModel<object>> del = (TerminalPool.OnRead<ResultResponseModel<object>>)asyncResult.AsyncDelegate;
                                    var result = del.EndInvoke(iar);
                                    if (result != null && result.Success)
                                    {
                                        questionModel.Title = reMarkName;
                                    }
                                });
                            }
                            #endregion
                        }
                        else if (param is QuestionBankKnowledgeModel)
                        {
                            #region 编辑知识点名称
                            var questionModel = param as QuestionBankKnowledgeModel;
                            var renameWindow = new CommonRenameWindow(questionModel.Title, "编辑知识点", "名称");
                            renameWindow.ShowDialog();
                            #endregion
                        }

                    });
                }
                return _editorCommand;
            }
        }
        /// <summary>
        /// Shared by question and structure items; a null parameter or a cancelled confirmation
        /// prompt sends no request.
        /// </summary>
        private RelayCommand _deleteCommand = null;
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RelayCommand((param) =>
                    {
                        if (param == null)
                            return;
                        if(!CustomerMssageBox.Question("是否确定删除？"))
                        {
                            return;
                        }
                        if (param is QuestionBankModel)//删除题库中的题目
                        {
                            var questionModel = param as QuestionBankModel;

                            var outModel = new QuestionBankOutModel();
                            outModel.KeyId = questionModel.Id;
                            // The wait overlay stays visible until the callback runs and is hidden
                            // whether or not the delete succeeded.
                            IsWaitVisibility = Visibility.Visible;
                            TerminalPool.AsyncRead<ResultResponseModel<object>>(TerminalPool.CommandList["DelQuestionBank"].SetValue(null, outModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的题库", questionModel.QuestionModel.Title, string.Empty, string.Empty), iar =>
                            {
                                var asyncResult = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                                TerminalPool.OnRead<ResultResponseModel<object>> del = (TerminalPool.OnRead<ResultResponseModel<object>>)asyncResult.AsyncDelegate;
                                var result = del.EndInvoke(iar);
                                IsWaitVisibility = Visibility.Collapsed;
                                if (result != null && result.Success)
                                {
                                    // On success the structures are read again on the UI thread.
                                    // Only the first structure whose QuestionCount changed gets
                                    // the new count and reloads its knowledge points, and then the
                                    // questions reload. For example, a structure going from 12 to
                                    // 11 is updated, and later structures are not checked.
                                    App.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        var queBankList = TerminalPool.Read<ResultResponseModel<List<QuestionBankStuctModel>>>(TerminalPool.CommandList["GetQuestionStructs"].SetValue());
                                        if (queBankList != null)
                                        {
                                            foreach (var item in queBankList.Result)
                                            {
                                                var model = QuestionBankStuctList.FirstOrDefault(x => x.Id == item.Id);
                                                if (model != null && model.QuestionCount != item.QuestionCount)
                                                {
                                                    model.QuestionCount = item.QuestionCount;
                                                    GetKnowledgePointByStuctID(model.Id);
                                                    break;
                                                }
                                            }
                                        }
                                        GetQuetionBank();
                                    }));

                                }
                            });
                        }
                        else if (param is QuestionBankStuctModel)//删除分类
                        {
                            var model = param as QuestionBankStuctModel;

                            var outModel = new OprStructModel();
                            outModel.Id = model.Id;
                            outModel.Title = model.Title;
                            // A structure is removed locally only after the server reports
                            // Success. Any other reply, including null, shows the message that the
                            // category still holds questions.
                            TerminalPool.AsyncRead<ResultResponseModel<object>>(TerminalPool.CommandList["DelStruct"].SetValue(null, outModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的题库", model.Title, string.Empty, string.Empty), iar =>
                            {
                                var asyncResult = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                                TerminalPool.OnRead<ResultResponseModel<object>> del = (TerminalPool.OnRead<ResultResponseModel<object>>)asyncResult.AsyncDelegate;
                                var result = del.EndInvoke(iar);
                                if (result != null && result.Success)
                                {
                                    App.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        if (QuestionBankStuctList.Contains(model))
                                        {
                                            QuestionBankStuctList.Remove(model);
                                        }
                                    }));
                                }
                                else
                                {
                                    // Invoke blocks the callback until the message box has been
                                    // shown on the UI thread.
                                    App.Current.Dispatcher.Invoke(new Action(() => CustomerMssageBox.Info("该分类下存在题目，不能删除。")));
                                }
                            });

                        }

                    });
                }
                return _deleteCommand;
            }
        }
    }
       
    
}
