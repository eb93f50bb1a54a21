/*
 * Backs a window that edits one existing question-bank question. The constructor copies the
 * question into an EditorQuestionBankModel and wraps its options with this view model's move,
 * delete and image commands. It also fills the structure, cognition and difficulty choices from
 * PageQuestionBankViewModel.Instance, skipping entries whose id or code is -1. Choosing a
 * structure loads its knowledge points on a background task, and a version counter lets only the
 * latest load change the list. The save command checks the form, writes the chosen values,
 * renumbers the options and serializes the answer, then hands off to UploadImage. UploadImage
 * uploads local images, serializes the stem and sends UpdateQuestionBank; on success it closes the
 * window and has the shared page view model reload.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel.QuestionBank
{
    public class EditorQuestionViewModel : BaseViewModel
    {
        /// <summary>
        /// Structure text typed by the user; saving uses it as StructTitle only when no structure
        /// is selected, and then saves StructId as 0.
        /// </summary>
        private string _contentStuct;
        public string ContentStuct
        {
            get { return _contentStuct; }
            set
            {
                _contentStuct = value;
                this.RaisePropertyChanged("ContentStuct");
            }
        }
        /// <summary>
        /// Knowledge text typed by the user; saving uses it only when no knowledge point is
        /// selected.
        /// </summary>
        private string _contentKnowledge;
        public string ContentKnowledge
        {
            get { return _contentKnowledge; }
            set
            {
                _contentKnowledge = value;
                this.RaisePropertyChanged("ContentKnowledge");
            }
        }
        private ObservableCollection<QuestionBankStuctModel> _questionBankStuctList = new ObservableCollection<QuestionBankStuctModel>();

        /// <summary>
        /// The two judge flags are kept separately; saving a judge question checks IsTrue first, so
        /// if both are set the saved answer is 1.
        /// </summary>
        private bool _isTrue;
        public bool IsTrue
        {
            get { return _isTrue; }
            set
            {
                _isTrue = value;
                this.RaisePropertyChanged("IsTrue");
            }
        }
        private bool _isFalse;
        public bool IsFalse
        {
            get { return _isFalse; }
            set
            {
                _isFalse = value;
                this.RaisePropertyChanged("IsFalse");
            }
        }
        /// <summary>
        /// Window passed to the save command; it is closed on the UI thread once the server accepts
        /// the update.
        /// </summary>
        private Window editorWindow { get; set; }


        /// <summary>
        /// Working copy that every edit and the save go to; the QuestionBankModel passed to the
        /// constructor is only read.
        /// </summary>
        private EditorQuestionBankModel _editorQuesBankModel;
        public EditorQuestionBankModel EditorQuesBankModel
        {
            get
            {
                return _editorQuesBankModel;
            }
            set
            {
                _editorQuesBankModel = value;
                this.RaisePropertyChanged("EditorQuesBankModel");
            }
        }
        public ObservableCollection<QuestionBankStuctModel> QuestionBankStuctList
        {
            get
            {
                return _questionBankStuctList;
            }
            set
            {
                _questionBankStuctList = value;
            }
        }

        private QuestionBankStuctModel _selectedQuesBankStuct;
        public QuestionBankStuctModel SelectedQuesBankStuct
        {
            get
            {
                return _selectedQuesBankStuct;
            }
            // Setting a structure starts a background knowledge-point load for its id; clearing it
            // empties the list and the knowledge selection at once. The constructor's assignment
            // of the matching structure also goes through here, so the question's current
            // knowledge point is loaded and reselected.
            set
            {
                _selectedQuesBankStuct = value;
                if (value != null)
                {
                    this.GetKnowledgePointByStuctID(value.Id);
                }
                else
                {
                    QuestionBankKnowledgePointList.Clear();
                    SelectedKnowledgePoint = null;
                }
                this.RaisePropertyChanged("SelectedQuesBankStuct");
            }
        }

        //知识点结构
        private ObservableCollection<QuestionBankKnowledgeModel> _questionBankKnowledgePointList = new ObservableCollection<QuestionBankKnowledgeModel>();
        public ObservableCollection<QuestionBankKnowledgeModel> QuestionBankKnowledgePointList
        {
            get
            {
                return _questionBankKnowledgePointList;
            }
            set
            {
                _questionBankKnowledgePointList = value;
            }
        }

        /// <summary>
        /// Incremented by each knowledge-point load; a load keeps changing the list only while its
        /// captured number is still the current one.
        /// </summary>
        private int _knowledgeLoadVersion;

        /// <summary>
        /// Reset at the start of each UploadImage run, set by an upload fault, and read once all
        /// images have been walked.
        /// </summary>
        private bool _uploadFailed;

        private QuestionBankKnowledgeModel _selectedKnowledgePoint;
        public QuestionBankKnowledgeModel SelectedKnowledgePoint
        {
            get
            {
                return _selectedKnowledgePoint;
            }
            set
            {
                _selectedKnowledgePoint = value;
                this.RaisePropertyChanged("SelectedKnowledgePoint");
            }
        }

        //认知维度
        private List<ConfigSetting> _cognitionList;
        /// <summary>
        /// Filled in the constructor with one entry per configured cognition except code -1; saving
        /// takes the first checked entry.
        /// </summary>
        public List<ConfigSetting> CognitionList
        {
            get { return _cognitionList; }
            set
            {
                _cognitionList = value;
                this.RaisePropertyChanged("CognitionList");
            }
        }

        //难度
        private List<ConfigSetting> _questionDifficultys = new List<ConfigSetting>();
        /// <summary>
        /// Filled in the constructor with one entry per configured difficulty except code -1;
        /// saving takes the first checked entry and maps it by title.
        /// </summary>
        public List<ConfigSetting> QuestionDifficultys
        {
            get
            {
                return _questionDifficultys;
            }
            set
            {
                _questionDifficultys = value;
                this.RaisePropertyChanged("QuestionDifficultys");
            }
        }

        /// <summary>
        /// The model is filled before the lists are built because selecting the structure below
        /// reads StructId, and the knowledge load it starts matches against Knowledge.
        /// </summary>
        public EditorQuestionViewModel(QuestionBankModel questionModel)
        {
            EditorQuesBankModel = new EditorQuestionBankModel();
            EditorQuesBankModel.KeyId = questionModel.Id;
            EditorQuesBankModel.Analysis = questionModel.Analysis;
            EditorQuesBankModel.Knowledge = questionModel.Knowledge;
            EditorQuesBankModel.Title = questionModel.QuestionModel.Title;
            EditorQuesBankModel.Title_Imgs = questionModel.QuestionModel.Title_Imgs;
            EditorQuesBankModel.QuestionType = questionModel.QuestionType;
            EditorQuesBankModel.StructId = questionModel.StructureId;
            EditorQuesBankModel.StructTitle = questionModel.StructureTitle;
            EditorQuesBankModel.Cognition = questionModel.Cognition;
            EditorQuesBankModel.Difficulty = questionModel.Difficulty;

            // A stored JudgeAnswer of 1 checks IsTrue and 0 checks IsFalse; any other value leaves
            // both unchecked.
            IsTrue = questionModel.AnswerModel.JudgeAnswer == 1 ? true : false;
            IsFalse = questionModel.AnswerModel.JudgeAnswer == 0 ? true : false;

            // Each option gets references to this view model's commands, which expect the option
            // itself as their parameter.
            foreach (var option in questionModel.QuestionModel.Options)
            {
                EditorQuesBankModel.Options.Add(new EditorQuestionOption
                {
                    Order = option.Order,
                    Title = option.Title,
                    Images = option.Images,
                    IsAnswer = option.IsAnswer,
                    UpCommand = this.UpCommand,
                    DownCommand = this.DownCommand,
                    DeleteCommand = this.DeleteCommand,
                    ChoiceImageCommand = this.ChoiceImageCommand
                });
            }

            // Structures come from the shared page view model; the entry with id -1 is skipped.
            // The one matching the question's StructId becomes the selection and puts its title
            // into ContentStuct.
            foreach (var stuct in PageQuestionBankViewModel.Instance.QuestionBankStuctList)
            {
                if (stuct.Id != -1)
                {
                    QuestionBankStuctList.Add(stuct);
                    if (stuct.Id == EditorQuesBankModel.StructId)
                    {
                        SelectedQuesBankStuct = stuct;
                        ContentStuct = stuct.Title;
                    }
                }
            }

            CognitionList = new List<ConfigSetting>();
            // An entry starts checked when its Code equals the question's Cognition cast to int.
            foreach (var cognition in PageQuestionBankViewModel.Instance.QuestionBankConfigQueType.CognitionList)
            {
                if (cognition.Code == -1)
                {
                    continue;
                }
                CognitionList.Add(new ConfigSetting
                {
                    Code = cognition.Code,
                    Title = cognition.Title,
                    IsChecked = cognition.Code == (int)EditorQuesBankModel.Cognition
                });
            }

            QuestionDifficultys = new List<ConfigSetting>();
            // Stored difficulty is a fraction scaled by 5 to compare with Code: a difficulty of
            // 0.4 gives (int)(0.4 * 5) = 2, so the entry with Code 2 starts checked. The cast
            // drops any fractional part.
            foreach (var difficultys in PageQuestionBankViewModel.Instance.QuestionBankConfigQueType.QuestionDifficultys)
            {
                if (difficultys.Code == -1)
                {
                    continue;
                }
                QuestionDifficultys.Add(new ConfigSetting
                {
                    Code = difficultys.Code,
                    Title = difficultys.Title,
                    IsChecked = difficultys.Code == (int)(EditorQuesBankModel.Difficulty * 5),
                });
            }
        }

        /// <summary>
        /// Loads one structure's knowledge points on a new task. It clears the UI list, reads the
        /// server synchronously on the task's thread and adds each result through the dispatcher.
        /// It then selects the point whose Title equals the question's Knowledge. Every UI-thread
        /// step first compares its captured version with _knowledgeLoadVersion.
        /// </summary>
        private void GetKnowledgePointByStuctID(int stuctID)
        {
            // Captured per call. For example, selecting structure A (version 1) and then B
            // (version 2) before A's reply arrives turns A's adds and selection into no-ops.
            int version = ++_knowledgeLoadVersion;
            Task tskRecourrent = new Task(() =>
            {
                // Runs to completion before the adds below, so old points are gone before new
                // ones appear. A newer load makes this one stop changing the list.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (version == _knowledgeLoadVersion)
                    {
                        QuestionBankKnowledgePointList.Clear();
                    }
                }));

                // Blocking read of GetQuestionKnowledge with the structure id as its value; it
                // runs on the task thread so the UI is not held while waiting.
                ResultResponseModel<List<QuestionBankKnowledgeModel>> questionBankKnowledgeModels = TerminalPool.Read<ResultResponseModel<List<QuestionBankKnowledgeModel>>>(TerminalPool.CommandList["GetQuestionKnowledge"].SetValue(stuctID.ToString()));
                // A null response or an empty result leaves the list cleared and the knowledge
                // selection unchanged.
                if (questionBankKnowledgeModels != null && questionBankKnowledgeModels.Result.Count > 0)
                {
                    foreach (QuestionBankKnowledgeModel item in questionBankKnowledgeModels.Result)
                    {
                        // Items are added one Invoke at a time, each checking the version, so a
                        // newer load that starts midway stops the remaining adds.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (version == _knowledgeLoadVersion)
                            {
                                QuestionBankKnowledgePointList.Add(item);
                            }
                        }));
                    }
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (version != _knowledgeLoadVersion) return;
                        // Matching is by title against the question's stored Knowledge text; with
                        // no match, the previous SelectedKnowledgePoint is kept.
                        QuestionBankKnowledgeModel knowledge = QuestionBankKnowledgePointList.FirstOrDefault(q => q.Title == EditorQuesBankModel.Knowledge);
                        if (knowledge != null)
                        {
                            SelectedKnowledgePoint = knowledge;
                        }
                    }));
                }
            });
            // The task is created cold and started here; nothing waits for it.
            tskRecourrent.Start();
        }

        #region Command
        /// <summary>
        /// Each command is created on first access and cached, so every option row shares the same
        /// command instances.
        /// </summary>
        private RelayCommand _addOptionCommand = null;
        public ICommand AddOptionCommand
        {
            get
            {
                _addOptionCommand = _addOptionCommand ?? new RelayCommand((param) =>
                {
                    // New options start with no title and no answer flag; saving rejects an empty
                    // title and assigns Order then.
                    EditorQuesBankModel.Options.Add(new EditorQuestionOption
                    {
                        UpCommand = this.UpCommand,
                        DownCommand = this.DownCommand,
                        DeleteCommand = this.DeleteCommand,
                        ChoiceImageCommand = this.ChoiceImageCommand
                    });
                });
                return _addOptionCommand;
            }
        }

        private RelayCommand _choiceImageCommand = null;
        public ICommand ChoiceImageCommand
        {
            get
            {
                _choiceImageCommand = _choiceImageCommand ?? new RelayCommand((param) =>
                {
                    // Uses the Windows Forms file dialog filtered to png, jpg and jpeg; a
                    // cancelled dialog or a missing file changes nothing.
                    System.Windows.Forms.OpenFileDialog ofDialog = new System.Windows.Forms.OpenFileDialog();
                    ofDialog.Filter = "图片|*.png;*.jpg;*.jpeg|PNG|*.png|JPG|*.jpg;*.jpeg";
                    if (ofDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (System.IO.File.Exists(ofDialog.FileName))
                        {
                            // A null parameter adds the picture to the question's own image list,
                            // and an EditorQuestionOption parameter adds it to that option's list.
                            // Either way, a path already in the list is not added twice.
                            if (param == null)
                            {
                                if (!EditorQuesBankModel.QuestionImageUrlList.Any(m => m.Url == ofDialog.FileName))
                                {
                                    // IsLocalImage marks the entry for upload at save time; the
                                    // remove command comes from the owning model.
                                    EditorQuesBankModel.QuestionImageUrlList.Add(new ImageUrlModel()
                                    {
                                        IsLocalImage = true,
                                        Url = ofDialog.FileName,
                                        RemoveImageCommand = EditorQuesBankModel.RemoveImageCommand
                                    });
                                }
                            }
                            else
                            {
                                EditorQuestionOption option = param as EditorQuestionOption;
                                if (option != null)
                                {
                                    if (!option.OptionImageUrlList.Any(m => m.Url == ofDialog.FileName))
                                    {
                                        option.OptionImageUrlList.Add(new ImageUrlModel()
                                        {
                                            IsLocalImage = true,
                                            Url = ofDialog.FileName,
                                            RemoveImageCommand = option.RemoveImageCommand
                                        });
                                    }
                                }
                            }
                        }
                    }
                });
                return _choiceImageCommand;
            }
        }
        private RelayCommand _upCommand = null;
        public ICommand UpCommand
        {
            get
            {
                _upCommand = _upCommand ?? new RelayCommand((param) =>
                {
                    if (param == null) return;

                    EditorQuestionOption option = param as EditorQuestionOption;
                    if (option != null)
                    {
                        // IndexOf gives -1 for an option not in the list, which the check below
                        // ignores along with the first option.
                        int orderCur = EditorQuesBankModel.Options.IndexOf(option);
                        if (orderCur > 0)
                        {
                            EditorQuestionOption optionPrev = EditorQuesBankModel.Options[orderCur - 1];
                            // Either branch ends with the two options exchanged. They differ only
                            // in which slot is written first, and between the two writes the
                            // collection holds one option twice.
                            if (optionPrev.IsAnswer)
                            {
                                EditorQuesBankModel.Options[orderCur - 1] = option;
                                EditorQuesBankModel.Options[orderCur] = optionPrev;
                            }
                            else
                            {
                                EditorQuesBankModel.Options[orderCur] = optionPrev;
                                EditorQuesBankModel.Options[orderCur - 1] = option;
                            }
                        }
                    }
                });
                return _upCommand;
            }
        }
        private RelayCommand _downCommand = null;
        public ICommand DownCommand
        {
            get
            {
                _downCommand = _downCommand ?? new RelayCommand((param) =>
                {
                    if (param == null) return;

                    EditorQuestionOption option = param as EditorQuestionOption;
                    if (option != null)
                    {
                        int orderCur = EditorQuesBankModel.Options.IndexOf(option);
                        // For the last option the index equals Count - 1, so nothing moves.
                        if (orderCur < EditorQuesBankModel.Options.Count - 1)
                        {
                            EditorQuestionOption optionNext = EditorQuesBankModel.Options[orderCur + 1];
                            // As in UpCommand, both branches swap the pair and differ only in
                            // write order.
                            if (optionNext.IsAnswer)
                            {
                                EditorQuesBankModel.Options[orderCur + 1] = option;
                                EditorQuesBankModel.Options[orderCur] = optionNext;
                            }
                            else
                            {
                                EditorQuesBankModel.Options[orderCur] = optionNext;
                                EditorQuesBankModel.Options[orderCur + 1] = option;
                            }
                        }
                    }
                });
                return _downCommand;
            }
        }
        private RelayCommand _deleteCommand = null;
        public ICommand DeleteCommand
        {
            get
            {
                _deleteCommand = _deleteCommand ?? new RelayCommand((param) =>
                {
                    if (param == null) return;

                    EditorQuestionOption option = param as EditorQuestionOption;
                    if (option != null)
                    {
                        // With two or fewer options the delete is refused with a message; with
                        // three, one can be removed, leaving two.
                        if (EditorQuesBankModel.Options.Count() <= 2)
                        {
                            CustomerMssageBox.Info("选项最少两个", null);
                            return;
                        }
                        // Removal happens only if the option belongs to this question's list.
                        if (EditorQuesBankModel.Options.Contains(option))
                        {
                            EditorQuesBankModel.Options.Remove(option);
                        }
                    }
                });
                return _deleteCommand;
            }
        }

        private RelayCommand _saveQuestionCommand = null;
        public ICommand SaveQuestionCommand
        {
            get
            {
                _saveQuestionCommand = _saveQuestionCommand ?? new RelayCommand((param) =>
                {
                    // The parameter must be the editor window; it is stored so UploadImage can
                    // close it after a successful save.
                    if (param == null) return;
                    editorWindow = param as Window;

                    if (string.IsNullOrEmpty(EditorQuesBankModel.Title))
                    {
                        CustomerMssageBox.Info("题目不能为空", null);
                        return;
                    }
                    // With no selected structure, the id is 0 and the typed ContentStuct becomes
                    // the title; a blank result stops the save.
                    EditorQuesBankModel.StructId = this.SelectedQuesBankStuct == null ? 0 : this.SelectedQuesBankStuct.Id;
                    EditorQuesBankModel.StructTitle = this.SelectedQuesBankStuct == null ? this.ContentStuct : this.SelectedQuesBankStuct.Title;
                    if (string.IsNullOrWhiteSpace(EditorQuesBankModel.StructTitle))
                    {
                        CustomerMssageBox.Info("分类不能为空", null);
                        return;
                    }

                    // Cognition and difficulty each come from the first checked entry; if either
                    // is missing, the save stops with a message.
                    ConfigSetting currentCognition = this.CognitionList.FirstOrDefault(c => c.IsChecked == true);
                    if (currentCognition == null)
                    {
                        CustomerMssageBox.Info("请选择认知维度", null);
                        return;
                    }
                    else
                    {
                        ConfigSetting currentDifficulty = this.QuestionDifficultys.FirstOrDefault(c => c.IsChecked == true);
                        if (currentDifficulty == null)
                        {
                            CustomerMssageBox.Info("请选择难易程度", null);
                            return;
                        }
                        else
                        {
                            // Difficulty is chosen by the entry's Title, not its Code, and stored
                            // as a fraction from 0.2 to 1 in steps of 0.2. A title outside these
                            // five leaves the earlier Difficulty as it was.
                            switch (currentDifficulty.Title)
                            {
                                case "易":
                                    EditorQuesBankModel.Difficulty = 0.2;
                                    break;
                                case "偏易":
                                    EditorQuesBankModel.Difficulty = 0.4;
                                    break;
                                case "适中":
                                    EditorQuesBankModel.Difficulty = 0.6;
                                    break;
                                case "偏难":
                                    EditorQuesBankModel.Difficulty = 0.8;
                                    break;
                                case "难":
                                    EditorQuesBankModel.Difficulty = 1;
                                    break;
                            }
                            EditorQuesBankModel.Cognition = (CognitionEnum)(currentCognition.Code);
                            // A selected knowledge point's title takes precedence over the typed
                            // ContentKnowledge.
                            EditorQuesBankModel.Knowledge = this.SelectedKnowledgePoint == null ? this.ContentKnowledge : this.SelectedKnowledgePoint.Title;
                            QuestionBankAnswer answer = new QuestionBankAnswer();
                            // Only judge questions set JudgeAnswer; with neither flag set, the
                            // answer keeps its default.
                            if (EditorQuesBankModel.QuestionType == CubeQuestionPatternEnum.判断题)
                            {
                                if (this.IsTrue)
                                {
                                    answer.JudgeAnswer = 1;
                                }
                                else if (this.IsFalse)
                                {
                                    answer.JudgeAnswer = 0;
                                }
                            }
                            // Options are renumbered 1, 2, 3 and so on in list order, so moves
                            // made with the up and down commands become the saved Order. An empty
                            // option title aborts here, after StructId, Difficulty, Cognition,
                            // Knowledge and any earlier Orders have already been written to the
                            // model.
                            int count = 0;
                            foreach (var item in EditorQuesBankModel.Options)
                            {
                                if (string.IsNullOrEmpty(item.Title))
                                {
                                    CustomerMssageBox.Info("选项内容不能为空", null);
                                    return;
                                }

                                count++;
                                item.Order = count;
                                // Each option marked as an answer is recorded with its new Order.
                                // Its title has straight quotes replaced by typographic ones, as
                                // the title and options are in UploadImage.
                                if (item.IsAnswer)
                                {
                                    answer.OptionAnswers.Add(new QuesAnswer
                                    {
                                        Order = item.Order,
                                        Title = item.Title.Replace("'", "‘").Replace("\"", "“")
                                    });
                                }
                            }
                            // The answer is stored as JSON text on the model before the upload and
                            // send start.
                            EditorQuesBankModel.Answer = JsonConvert.SerializeObject(answer);

                            UploadImage();
                        }
                    }
                });
                return _saveQuestionCommand;
            }
        }

        #endregion

        /// <summary>
        /// Runs the rest of the save on a background task. It builds the stem from the title and
        /// options and starts uploads for local images. If any upload has reported failure it stops
        /// with a message; otherwise it sends UpdateQuestionBank and handles the reply.
        /// </summary>
        private void UploadImage()
        {
            // The wait indicator is hidden again after the server replies or an image upload fails.
            IsWaitVisibility = System.Windows.Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                _uploadFailed = false;
                EditorQuestionBankStem stem = new EditorQuestionBankStem();
                // Straight single and double quotes in the title are replaced with ‘ and “ before
                // serializing.
                stem.Title = EditorQuesBankModel.Title.Replace("'", "‘").Replace("\"", "“");
                stem.Type = EditorQuesBankModel.QuestionType;
                stem.Title_Imgs = null;
                // Each question image is appended to a comma-separated Title_Imgs, so a.png and
                // b.png give "a.png,b.png". Starting from null works because IsNullOrEmpty treats
                // null as empty.
                foreach (var imgUrlTitle in EditorQuesBankModel.QuestionImageUrlList)
                {
                    if (imgUrlTitle.IsLocalImage)
                    {
                        // The ImageUrlModel travels as Tag so the completed handler can update
                        // that entry.
                        UploadThumbnail uploadThumbnail = new UploadThumbnail();
                        uploadThumbnail.Tag = (imgUrlTitle);
                        uploadThumbnail.UploadCompleted += UploadThumbnail_UploadCompleted;
                        uploadThumbnail.UploadFaulted += UploadThumbnail_UploadFaulted;
                        uploadThumbnail.Start(imgUrlTitle.Url);
                    }

                    // The Url appended is whatever the entry holds at this moment, which is the
                    // server path only if the completed handler has already run for it.
                    if (string.IsNullOrEmpty(stem.Title_Imgs))
                    {
                        stem.Title_Imgs += imgUrlTitle.Url;
                    }
                    else
                    {
                        stem.Title_Imgs += "," + imgUrlTitle.Url;
                    }
                }

                foreach (var option in EditorQuesBankModel.Options)
                {
                    // Images is rebuilt from the option's image list on each save, and an empty
                    // join is sent as null.
                    option.Images = "";
                    foreach (ImageUrlModel imgUrlTitle in option.OptionImageUrlList)
                    {
                        if (imgUrlTitle.IsLocalImage)
                        {
                            UploadThumbnail uploadThumbnail = new UploadThumbnail();
                            uploadThumbnail.Tag = (imgUrlTitle);
                            uploadThumbnail.UploadCompleted += UploadThumbnail_UploadCompleted;
                            uploadThumbnail.UploadFaulted += UploadThumbnail_UploadFaulted;
                            uploadThumbnail.Start(imgUrlTitle.Url);
                        }

                        if (option.Images == "")
                        {
                            option.Images += imgUrlTitle.Url;
                        }
                        else
                        {
                            option.Images += "," + imgUrlTitle.Url;
                        }
                    }
                    // Stem options carry the Order set by the save command, so they match the
                    // orders in the serialized answer.
                    stem.Options.Add(new EditorQuesbankOptions
                    {
                        Order = option.Order,
                        Title = option.Title.Replace("'", "‘").Replace("\"", "“"),
                        Images = option.Images == "" ? null : option.Images
                    });
                }
                // Only faults reported by the time every image has been walked are seen here; on
                // failure nothing is sent.
                if (_uploadFailed)
                {
                    IsWaitVisibility = System.Windows.Visibility.Collapsed;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CustomerMssageBox.Info("图片上传失败", null);
                    }));
                    return;
                }
                EditorQuesBankModel.QuestionStem = JsonConvert.SerializeObject(stem);
                // Analysis gets the same quote replacement as the title and options.
                EditorQuesBankModel.Analysis = EditorQuesBankModel.Analysis.Replace("'", "‘").Replace("\"", "“");

                object eqBankModel;
                // On a 32-bit system that isn't Windows 10, the model is wrapped in
                // Window732EditorQuestionBankModel before sending; otherwise it is sent as is.
                if (Globals.Is32BitSystem && Globals.OperationSystem != "Windows 10")
                {
                    eqBankModel = new Window732EditorQuestionBankModel(EditorQuesBankModel);
                }
                else
                {
                    eqBankModel = EditorQuesBankModel;
                }

                // Blocking send whose log arguments are the operating system, the software
                // version, a section label and the question title.
                ResultResponseModel<object> res = TerminalPool.Read<ResultResponseModel<object>>(TerminalPool.CommandList["UpdateQuestionBank"]
                .SetValue(null, eqBankModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的题库", EditorQuesBankModel.Title, "", ""));
                // The wait indicator is hidden whatever the reply; a null reply shows no message.
                IsWaitVisibility = System.Windows.Visibility.Collapsed;
                if (res != null)
                {
                    // A reply without Success is reported with a message, and the window stays
                    // open for further edits.
                    if (!res.Success)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            CustomerMssageBox.Info("编辑的题目重复", null);
                        }));
                        return;
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            editorWindow?.Close();
                        }));
                        // StructId 0 means a typed-in structure name was saved, so the structure
                        // list is refreshed as well as the question list.
                        if (EditorQuesBankModel.StructId == 0)
                        {
                            PageQuestionBankViewModel.Instance.RefreshStuct();
                        }
                        PageQuestionBankViewModel.Instance.GetQuetionBank();
                    }
                }
            });
        }

        /// <summary>
        /// Sends the model with an asynchronous read. The callback recovers the delegate from the
        /// AsyncResult to call EndInvoke, hides the wait indicator and, on success, closes the
        /// window and reloads as UploadImage does. Unlike UploadImage, it sends the model
        /// unwrapped, with no log arguments, and shows nothing on failure.
        /// </summary>
        private void SaveQuestionBank()
        {
            TerminalPool.AsyncRead<ResultResponseModel<object>>(TerminalPool.CommandList["UpdateQuestionBank"].SetValue(null, EditorQuesBankModel), (iar) =>
            {
                AsyncResult result = (AsyncResult)iar;
                TerminalPool.OnRead<ResultResponseModel<object>> del = (TerminalPool.OnRead<ResultResponseModel<object>>)result.AsyncDelegate;
                ResultResponseModel<object> response = del.EndInvoke(iar);
                IsWaitVisibility = System.Windows.Visibility.Collapsed;
                if (response != null)
                {
                    if (response.Success)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            editorWindow?.Close();
                        }));
                        if (EditorQuesBankModel.StructId == 0)
                        {
                            PageQuestionBankViewModel.Instance.RefreshStuct();
                        }
                        PageQuestionBankViewModel.Instance.GetQuetionBank();
                    }
                }
            });
        }

        /// <summary>
        /// Replaces the local path with the uploaded path and clears IsLocalImage, so a later save
        /// does not upload the entry again.
        /// </summary>
        void UploadThumbnail_UploadCompleted(object o, string path)
        {
            ImageUrlModel imgUrlTitle = (o as UploadThumbnail).Tag as ImageUrlModel;
            imgUrlTitle.Url = path;
            imgUrlTitle.IsLocalImage = false;
        }

        /// <summary>
        /// Only raises the flag; UploadImage reads it to decide whether to send.
        /// </summary>
        void UploadThumbnail_UploadFaulted(object sender, EventArgs e)
        {
            _uploadFailed = true;
        }
    }
}
