/*
 * Backs a question-import view: the constructor copies course-group structures and difficulty
 * options from the shared PageQuestionBankViewModel instance, and selecting a structure loads its
 * knowledge points on a background task. Those results reach the UI thread through the application
 * dispatcher, and a version counter makes superseded loads drop their updates. The add command
 * asks for a name in a dialog and sends an asynchronous "SubStruct" request. On success it appends
 * the new structure to the list through Element's dispatcher.
 */
using veldaza.DallaVel.Model;
using RelayCommand = veldaza.DallaVel.WPF.Control.RelayCommand;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.View.Dialogs;
using veldaza.Communication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel.QuestionBank
{
    public class ImportQuestionViewModel : BaseViewModel
    {
        private ObservableCollection<QuestionBankStuctModel> _questionBankStuctList = new ObservableCollection<QuestionBankStuctModel>();
        /// <summary>
        /// 挂载的课群列表
        /// </summary>
        public ObservableCollection<QuestionBankStuctModel> QuestionBankStuctList { get { return _questionBankStuctList; } set { _questionBankStuctList = value; this.RaisePropertyChanged("QuestionBankStuctList"); } }

        private QuestionBankStuctModel _selectedQuesBankStuct;

        /// <summary>
        /// 选中的课群
        /// </summary>
        public QuestionBankStuctModel SelectedQuesBankStuct
        {
            get { return _selectedQuesBankStuct; }
            set
            {
                _selectedQuesBankStuct = value;
                // A non-null value only starts an asynchronous load, so the setter returns before
                // the knowledge-point list is refilled. Only the null branch clears
                // SelectedKnowledgePoint.
                if (value != null)
                {
                    GetKnowledgePointByStuctID(value.Id);
                }
                else
                {
                    this.QuestionBankKnowledgePointList.Clear();
                    this.SelectedKnowledgePoint = null;
                }
                RaisePropertyChanged("SelectedQuesBankStuct");
            }
        }

        private ObservableCollection<QuestionBankKnowledgeModel> _questionBankKnowledgePointList = new ObservableCollection<QuestionBankKnowledgeModel>();
        /// <summary>
        /// 知识点列表
        /// </summary>
        public ObservableCollection<QuestionBankKnowledgeModel> QuestionBankKnowledgePointList { get { return _questionBankKnowledgePointList; } set { _questionBankKnowledgePointList = value; this.RaisePropertyChanged("QuestionBankKnowledgePointList"); } }

        private QuestionBankKnowledgeModel _selectedKnowledgePoint;
        /// <summary>
        /// 选中的知识点
        /// </summary>
        public QuestionBankKnowledgeModel SelectedKnowledgePoint { get { return _selectedKnowledgePoint; } set { _selectedKnowledgePoint = value; this.RaisePropertyChanged("SelectedKnowledgePoint"); } }

        private string _contentKnowledge;
        /// <summary>
        /// 选择知识点文本内容
        /// </summary>
        public string ContentKnowledge { get { return _contentKnowledge; } set { _contentKnowledge = value; this.RaisePropertyChanged("ContentKnowledge"); } }

        private ObservableCollection<ConfigSetting> _questionDifficultys = new ObservableCollection<ConfigSetting>();
        /// <summary>
        /// 题难度
        /// </summary>
        public ObservableCollection<ConfigSetting> QuestionDifficultys { get { return _questionDifficultys; } set { _questionDifficultys = value; this.RaisePropertyChanged("QuestionDifficultys"); } }

        //添加课群 command
        private RelayCommand _questionBankAddCommand = null;
        /// <summary>
        /// A FrameworkElement is tied to the dispatcher of the thread that creates it. This one is
        /// built along with the view model, so the add command's callback, which runs on another
        /// thread, uses it to get back to that thread.
        /// </summary>
        public System.Windows.FrameworkElement Element = new System.Windows.FrameworkElement();

        

        public ImportQuestionViewModel()
        {
            //遍历界面选择题类型数据绑定
            this.QuestionDifficultys = new ObservableCollection<ConfigSetting>();
            // Structures whose Id is -1 are left out of this list.
            foreach (var item in PageQuestionBankViewModel.Instance.QuestionBankStuctList)
            {
                if (item.Id != -1)
                {
                    this.QuestionBankStuctList.Add(item);
                }
            }

            // Difficulties with Code -1 are skipped. Each other one is copied into a new
            // ConfigSetting, so changing IsChecked here leaves the shared instance's objects
            // untouched.
            foreach (ConfigSetting item in PageQuestionBankViewModel.Instance.QuestionBankConfigQueType.QuestionDifficultys)
            {
                if (item.Code == -1)
                {
                    continue;
                }
                ConfigSetting configSetting = new ConfigSetting();
                configSetting.Code = item.Code;
                configSetting.Title = string.Copy(item.Title);
                configSetting.IsChecked = item.IsChecked;
                this.QuestionDifficultys.Add(configSetting);
            }
        }

        /// <summary>
        /// Raised by one on every load. Each load's UI callbacks compare it with the version they
        /// captured and do nothing once a newer load has begun. For example, selecting A (version
        /// 1) and then B (version 2) before A's read returns makes A's callbacks see 1 != 2 and
        /// skip, so only B's points appear.
        /// </summary>
        private int _knowledgeLoadVersion;

        /// <summary>
        /// 根据课群ID获取审核中的知识点
        /// </summary>
        /// <param name="stuctID">课群ID</param>
        private void GetKnowledgePointByStuctID(int stuctID)
        {
            int version = ++_knowledgeLoadVersion;
            Task task = new Task(() =>
            {
                // The clear is queued before any Add is posted, and both use the same dispatcher,
                // so it runs ahead of them.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (version != _knowledgeLoadVersion) return;
                    this.QuestionBankKnowledgePointList.Clear();
                    
                }));
                // A blocking read on the worker thread, with the structure id passed as the only
                // string argument of the GetQuestionKnowledge command.
                var result = TerminalPool.Read<ResultResponseModel<List<QuestionBankKnowledgeModel>>>(TerminalPool.CommandList["GetQuestionKnowledge"].SetValue(new string[] { stuctID.ToString() }));
                // A null response or an empty list leaves the list as it was just cleared.
                if (result != null && result.Result.Count > 0)
                {
                    foreach (var r in result.Result)
                    {
                        // Each item is added with its own synchronous Invoke, so the worker waits
                        // on the UI thread per item. The version check is repeated for every item,
                        // so a newer selection stops the remaining adds.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (version != _knowledgeLoadVersion) return;
                            this.QuestionBankKnowledgePointList.Add(r);
                        }));
                    }
                }
            });
            // The task is built unstarted, so this call is what schedules it.
            task.Start();
        }


        //题库添加课群命令绑定
        public ICommand QuestionBankAddCommand
        {
            get
            {
                // Built on first access and then reused for every later get.
                if (_questionBankAddCommand == null)
                {
                    _questionBankAddCommand = new RelayCommand((param) =>
                    {
                        // The suggested name is "课程" followed by the current time in
                        // yyyyMMdd-HHmmss plus tenths of a second.
                        CommonRenameWindow dialog = new CommonRenameWindow("课程" + DateTime.Now.ToString("yyyyMMdd-HHmmssf")
                            , "新建课程", "名称"); //弹出输入对话框 
                        dialog.ShowDialog();

                        // ShowDialog blocks until the window closes, and only an explicit true
                        // result goes on to the request.
                        if (dialog.DialogResult == true)
                        {
                            // Captured here because the callback below runs later and uses it for
                            // the new item's Title.
                            string name = dialog.model.Name;
                            OprStructModel oprModel = new OprStructModel();
                            oprModel.Title = name;
                            //新增接口
                            TerminalPool
                                .AsyncRead<ResultResponseModel<int>>(TerminalPool.CommandList["SubStruct"].SetValue(null, oprModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", oprModel.Title, "", ""), iar=>
                                {
                                    try
                                    {
                                        // The callback only gets the IAsyncResult. Casting it to
                                        // AsyncResult recovers the delegate that began the read,
                                        // and EndInvoke on it returns the response or rethrows any
                                        // exception the read raised.
                                        System.Runtime.Remoting.Messaging.AsyncResult _iar = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                                        TerminalPool.OnRead<ResultResponseModel<int>> continuation = (TerminalPool.OnRead<ResultResponseModel<int>>)_iar.AsyncDelegate;
                                        var result = continuation.EndInvoke(iar);

                                        // On success the int the server returns becomes the new
                                        // structure's Id. The add goes through Element's
                                        // dispatcher because this code is not on the UI thread.
                                        if (result.Success)
                                        {
                                            this.Element.Dispatcher.Invoke(new Action(() =>
                                            {
                                                QuestionBankStuctModel q = new QuestionBankStuctModel();
                                                q.Id = result.Result;
                                                q.Title = name;
                                                this.QuestionBankStuctList.Add(q);
                                            }));
                                        }
                                        else
                                        {
                                            // On failure only a tooltip is shown and the list is
                                            // left unchanged.
                                            Globals.ShowToolTip("新建课程异常!");
                                            return;
                                        }

                                    }
                                    catch (Exception err)
                                    {
                                        // Anything thrown in the callback, including by the cast
                                        // or EndInvoke, is logged under the "Error" logger and not
                                        // rethrown, so the user sees no message.
                                        log4net.ILog logExecption = log4net.LogManager.GetLogger("Error");
                                        logExecption.Error(err.Message, err);
                                    }
                                });
                        }
                    });
                }

                return _questionBankAddCommand;
            }
        }
    }
}
