/*
 * Backs the exercise and group-assessment preview windows through one shared instance that both
 * windows take as their DataContext. PreViewQuestion clears the previous details, sets the title
 * and accent colour for the task type, copies the current page data into an ExerciseAnswerRecords
 * or GroupExerciseRecords object and then opens the matching window modally. Setting
 * SelectAgenGroup to a group reads that group's records from the terminal pool and then downloads
 * their images into the temp folder, updating the items on the UI thread. SumbmitCommand picks the
 * submit routine from the window passed as its parameter.
 */
using log4net;
using MahApps.Metro.Controls;
using ssk.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage;

namespace veldaza.CloudCude.Evaluate.Preview
{
    /// <summary>
    /// 练习预览
    /// </summary>
    public class ExerciseEvaluationViewModel : BaseWindowViewModel
    {
        #region 字段

        private bool _isPreView;
        /// <summary>
        /// Backing field of the lazily created shared instance; the setter can replace it, and
        /// windows read Instance only in their constructors, so a replacement affects windows
        /// created afterwards.
        /// </summary>
        private static ExerciseEvaluationViewModel _instance;
        private Model.ExerciseAnswerRecords _exerciseAnswerRecordsDetail;
        private Model.GroupExerciseRecords _groupExerciseRecordsDetail;
        private ObservableCollection<veldaza.DallaVel.Model.WebModel2.MyCourse.Training.CubeTrainingAgentModel> _agentList;
        private veldaza.DallaVel.Model.WebModel2.MyCourse.Training.CubeTrainingAgentModel _selectAgenGroup;

        #endregion 字段

        #region 属性



        public bool IsPreView
        {
            get { return _isPreView; }
            set { _isPreView = value; RaisePropertyChanged("IsPreView"); }
        }

        /// <summary>
        /// Sent as the first argument of the GetCubeTrainingGroupRecords query.
        /// </summary>
        private int TaskId { get; set; }

        public static ExerciseEvaluationViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ExerciseEvaluationViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public Model.ExerciseAnswerRecords ExerciseAnswerRecordsDetail
        {
            get { return _exerciseAnswerRecordsDetail; }
            set { _exerciseAnswerRecordsDetail = value; RaisePropertyChanged("ExerciseAnswerRecordsDetail"); }
        }

        public Model.GroupExerciseRecords GroupExerciseRecordsDetail
        {
            get { return _groupExerciseRecordsDetail; }
            set { _groupExerciseRecordsDetail = value; RaisePropertyChanged("GroupExerciseRecordsDetail"); }
        }
        /// <summary>
        /// Created empty on first read so bindings never receive null; the setter replaces the
        /// whole collection and notifies.
        /// </summary>
        public ObservableCollection<veldaza.DallaVel.Model.WebModel2.MyCourse.Training.CubeTrainingAgentModel> AgentList
        {
            get
            {
                if (_agentList == null)
                {
                    _agentList = new ObservableCollection<veldaza.DallaVel.Model.WebModel2.MyCourse.Training.CubeTrainingAgentModel>();
                }
                return _agentList;
            }
            set { _agentList = value; RaisePropertyChanged("AgentList"); }
        }

        public veldaza.DallaVel.Model.WebModel2.MyCourse.Training.CubeTrainingAgentModel SelectAgenGroup
        {
            get
            {
                return _selectAgenGroup;
            }
            // A non-null group reloads its answer record synchronously inside this setter; setting
            // null only notifies and leaves GroupExerciseRecordsDetail as it was.
            set
            {
                _selectAgenGroup = value;
                RaisePropertyChanged("SelectAgenGroup");
                if (value != null)
                {
                    RefreshGroupAnswerRecord();
                }
            }
        }
        private RelayCommand _sumbmitCommand;
        public System.Windows.Input.ICommand SumbmitCommand
        {
            get
            {
                return _sumbmitCommand ?? (_sumbmitCommand = new RelayCommand(param =>
                {
                    if (Globals.RepeatClick(1000d))
                        return;

                    // The command parameter must be the window itself: an exercise preview window
                    // goes to SubmitExecrise, a group window to SubmtGroupTest, and any other
                    // value is ignored.
                    var preview = param as ExerciseEvaluationWindow;
                    if (preview != null)
                    {
                        SubmitExecrise(preview);
                        return;
                    }

                    var groupTest = param as GroupExerciseWindow;
                    if (groupTest != null)
                    {
                        SubmtGroupTest(groupTest);
                    }
                }));
            }
        }



        #endregion 属性

        /// <summary>
        /// 预览题目
        /// </summary>
        /// <param name="taskId">课程id</param>
        /// <param name="taskType">课程类型 1练习 2小组测评 3课堂互动 4测试</param>
        public void PreViewQuestion(int taskId, int taskType)
        {
            // Both details are cleared before the new one is built, so bound views drop the
            // previous task's data.
            IsPreView = true;
            GroupExerciseRecordsDetail = null;
            ExerciseAnswerRecordsDetail = null;
            // Runs before the windows are created so the title and accent colour are in place when
            // they open; task types other than 1 to 4 keep the old values and match no case below,
            // so no window opens.
            InitialTaskType(taskType);
            switch (taskType)
            {
                case 1:
                case 3:
                case 4:
                    //练习、课堂互动、测试
                    PageViewModel pageViewModel = veldaza.CloudCude.Evaluate.Globals.evaluateViewModel.pageViewModel;

                    Model.ExerciseAnswerRecords exerciseAnswerRecords = new Model.ExerciseAnswerRecords();
                    exerciseAnswerRecords.TimeLimit = pageViewModel.TimeLimit;
                    exerciseAnswerRecords.CubeExerciseName = pageViewModel.EName;
                    exerciseAnswerRecords.Score = Convert.ToDecimal(pageViewModel.Score);
                    exerciseAnswerRecords.UserName = "";
                    exerciseAnswerRecords.QuestionModels = new List<Model.QuestionModel>();
                    // Only single-choice, multiple-choice and judgement items take a number;
                    // filling, document and picture items keep ShowOrder 0, e.g. single, document,
                    // multiple gives 1, 0, 2.
                    int no = 1;
                    foreach (var item in pageViewModel.Items)
                    {
                        Model.QuestionModel qm = new Model.QuestionModel();
                        qm.Score = Convert.ToDecimal(item.Score);
                        qm.IsPreView = true;
                        qm.Name = item.IContent;
                        switch (item.ItemType)
                        {
                            case 0://单选题
                                qm.Pattern = DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.SingleChoice;
                                qm.ShowOrder = no;
                                no++;
                                break;
                            case 1://多选题
                                qm.Pattern = DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.MultipleChoice;
                                qm.ShowOrder = no;
                                no++;
                                break;
                            case 2://判断题
                                qm.Pattern = DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.Judgement;
                                // Checked_1 is true when any answer marked true has the text "正确";
                                // Checked_0 is set to its opposite, so exactly one of the two is
                                // true.
                                qm.Checked_1 = item.MyAnswer.Any(x => x.IsTrue && x.IContent == "正确");
                                qm.Checked_0 = !qm.Checked_1;
                                qm.ShowOrder = no;
                                no++;
                                break;
                            case 3://填空题
                                qm.Pattern = DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.Filling;
                                break;
                            case 4:
                                qm.Pattern = DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.DocumentOnly;
                                qm.Name = item.Document;
                                break;
                            case 5:
                                qm.Pattern = DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.PictureOnly;
                                qm.Url = item.URLImage;
                                // An empty URL gives an empty BitmapImage rather than null; a
                                // non-empty one must be an absolute URI or the Uri constructor
                                // throws.
                                qm.QuestionBitmapImage = string.IsNullOrEmpty(item.URLImage) ? new BitmapImage() : new BitmapImage(new Uri(item.URLImage)); //下载
                                break;
                        }
                        // Every item, whatever its type, gets one option per MyAnswer entry, with
                        // the entry's IsTrue flag copied into IsSelect.
                        qm.Options = new List<Model.Option>();
                        foreach (var answer in item.MyAnswer)
                        {
                            Model.Option op = new Model.Option();
                            op.Id = answer.Id;
                            op.ShowOrder = answer.SortInfo.Sort;
                            op.IsSelect = answer.IsTrue;
                            op.Name = answer.IContent;
                            op.Url = answer.URLImage;
                            op.OptionBitmapImage = string.IsNullOrEmpty(answer.URLImage) ? new BitmapImage() : new BitmapImage(new Uri(answer.URLImage));
                            qm.Options.Add(op);
                        }
                        exerciseAnswerRecords.QuestionModels.Add(qm);
                    }
                    // The record is assigned before the window is built; the window takes Instance
                    // as DataContext, so it binds to this record, and ShowDialog blocks until it
                    // closes.
                    ExerciseAnswerRecordsDetail = exerciseAnswerRecords;
                    ExerciseEvaluationWindow window = new ExerciseEvaluationWindow();
                    window.ShowDialog();
                    break;
                case 2:
                    //小组测评
                    var pageTrainingViewModel = PageTrainingViewModel.Instance;
                    Model.GroupExerciseRecords groupExerciseRecords = new Model.GroupExerciseRecords();
                    groupExerciseRecords.Title = pageTrainingViewModel.Title;
                    groupExerciseRecords.TotalScore = pageTrainingViewModel.TotalScore;

                    groupExerciseRecords.CubeTrainingList = new List<ExerciseItemModel>();
                    int order = 1;
                    foreach (var item in pageTrainingViewModel.TrainingList)
                    {
                        ExerciseItemModel itemData = new ExerciseItemModel();
                        itemData.Title = item.Title;
                        itemData.CubeTrainingId = item.Id;
                        itemData.Score = item.Score;
                        itemData.ImageUrl = item.ImageUrl;
                        itemData.ItemType = item.ItemType;
                        itemData.MultiTitle = item.MultiTitle;
                        // Only Answer items are numbered, counting from 1, so Sort shows their
                        // position among answer items alone.
                        if (item.ItemType == Model.TrainingItemType.Answer)
                        {
                            itemData.Sort = order;
                            order++;
                        }
                        // ImageKeyList1 is created only when the source item has images; each
                        // image's Value becomes the Local path.
                        if (item.ImageKeyList.Any())
                        {
                            itemData.ImageKeyList1 = new ObservableCollection<ImageInfo>();
                            foreach (var image in item.ImageKeyList)
                            {
                                ImageInfo imageInfo = new ImageInfo();
                                imageInfo.Local = image.Value;
                                itemData.ImageKeyList1.Add(imageInfo);
                            }
                        }
                        groupExerciseRecords.CubeTrainingList.Add(itemData);
                    }
                    
                    GroupExerciseRecordsDetail = groupExerciseRecords;
                    GroupExerciseWindow window1 = new GroupExerciseWindow();
                    window1.ShowDialog();
                    break;
            }
        }
        /// <summary>
        /// 练习或测试开始预览
        /// </summary>
        /// <param name="taskId">课程ID</param>
        /// <param name="taskType">课程类型</param>
        /// <param name="taskSatus">课程状态</param>
        public void StarAnswer(int userId, int taskId, int taskType, int taskSatus)
        {

        }

        #region 小组测评

        /// <summary>
        /// 刷新答题记录
        /// </summary>
        private void RefreshGroupAnswerRecord()
        {
            // Runs on the caller's thread; a null result only hides the wait indicator, keeping
            // the previous detail.
            IsWaitVisibility = Visibility.Visible;
            var groupAnswerRecordsResult = Communication.TerminalPool.Read<Model.GroupExerciseRecords>(Communication.TerminalPool.CommandList["GetCubeTrainingGroupRecords"]
                .SetValue(new string[] { TaskId.ToString(), SelectAgenGroup.GroupId.ToString() }));
            if (groupAnswerRecordsResult == null)
            {
                IsWaitVisibility = Visibility.Collapsed;
                return;
            }
            // Dispatcher.Invoke is synchronous, so the new detail is set on the UI thread before
            // the image download below reads it.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                GroupExerciseRecordsDetail = groupAnswerRecordsResult;
            }));
            IsWaitVisibility = Visibility.Collapsed;

            // Called after the wait indicator is hidden, so the downloads run without it showing;
            // it needs GroupExerciseRecordsDetail and its CubeTrainingList to be non-null.
            DownLoadGroupTestImage();
        }

        #endregion 小组测评



        #region 练习评测/课堂练习/测试

        public void ShowAnswerRecord(int userId, int taskId, int taskType, int groupId = 0)
        {
            
        }

        #endregion 练习评测/课堂练习/测试

        /// <summary>
        /// 初始化当前预览类型
        /// </summary>
        private void InitialTaskType(int taskType)
        {
            // Task types 1 to 4 each set a title and accent colour; any other value leaves both
            // unchanged.
            switch (taskType)
            {
                case 1:
                    WindowTitle = "练习详情";
                    TypeHighLightColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4882DA"));
                    break;
                case 2:
                    WindowTitle = "小组测评详情";
                    TypeHighLightColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#39B19D"));
                    break;
                case 3:
                    WindowTitle = "课堂互动详情";
                    TypeHighLightColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ECC81F"));
                    break;
                case 4:
                    WindowTitle = "测试详情";
                    TypeHighLightColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#E46C53"));
                    break;
            }
        }

        /// <summary>
        /// 根据url获取文件名
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private string GetUrlFileName(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return "";
            string[] urlSp = url.Split('/');
            string[] result = urlSp[urlSp.Length - 1].Split('?');
            return result[0];
        }

        /// <summary>
        /// 下载试题图片
        /// </summary>
        private void DownLoadQuestionImage()
        {

        }

        /// <summary>
        /// 下载小组测评图片
        /// </summary>
        private void DownLoadGroupTestImage()
        {
            // One WebClient serves every download, run one after another and synchronously on the
            // calling thread.
            WebClient downfile = new WebClient();
            foreach (var _model in GroupExerciseRecordsDetail.CubeTrainingList)
            {
                int count = 0;
                if (_model.ImageUrl != null)
                {
                    // ImageUrl holds comma-separated addresses; empty entries are dropped.
                    foreach (var imgurl in _model.ImageUrl.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // The local name is everything after the last '/', so two addresses ending
                        // in the same name share one local file.
                        string filename = imgurl.Substring(imgurl.LastIndexOf("/") + 1);
                        string ex = filename.LastIndexOf(".") >= 0 ? filename.Substring(filename.LastIndexOf(".")) : string.Empty;
                        string Url = imgurl.Replace(",", string.Empty);
                        string localPath = Globals.appDataPathTemp + filename;
                        try//判断本地是否存在文件 如果不存在 下载
                        {
                            // A file already present in the temp folder is reused without
                            // downloading again.
                            if (!File.Exists(localPath))
                            {
                                downfile.DownloadFile(Url, localPath);
                            }
                            // Runs synchronously on the UI thread, and an exception thrown inside
                            // it reaches the catch below.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                switch (_model.ItemType)
                                {
                                    case Model.TrainingItemType.Answer:
                                        // Answer items need a non-null ImageKeyList1; with count
                                        // at 0, an item with Id 7 gets image Id -7.
                                        _model.ImageKeyList1.Add(new ImageInfo() { Id = 0 - (_model.Id + count), Local = localPath });
                                        break;
                                    case Model.TrainingItemType.Image:
                                        // For Image items each address overwrites ImageUrl, so
                                        // with several addresses the last local path remains; the
                                        // split list was already built, so the loop is unaffected.
                                        _model.ImageUrl = localPath;
                                        break;
                                }

                            }));

                        }
                        catch (Exception ex1)
                        {
                            // A failed download or update is logged to the "Error" logger and the
                            // loop goes on with the next address.
                            LogManager.GetLogger("Error").Error(ex1.Message, ex1);
                        }
                    }
                }
            }
        }

        #region 提交

        private void SubmitExecrise(ExerciseEvaluationWindow window)
        {

        }

        private void SubmtGroupTest(GroupExerciseWindow window)
        {

        }

        #endregion 提交
    }
}
