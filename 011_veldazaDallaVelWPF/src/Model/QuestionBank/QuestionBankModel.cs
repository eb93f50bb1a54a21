/*
 * Holds a question-bank entry being edited, with its answer options and their image lists, and
 * plain copies and output shapes built from it. EditorQuestionBankModel and EditorQuestionOption
 * keep image addresses in two forms: a comma-joined string (Title_Imgs, Images) and an observable
 * list of ImageUrlModel. That list is parsed from the string the first time it is read. Each
 * ImageUrlModel in those lists gets its owner's RemoveImageCommand, so a command bound on an image
 * item removes that item from the owner's list. Window732EditorQuestionBankModel takes a snapshot
 * of an editor model through its constructor, copying values and image entries into objects with
 * no commands or change notifications. The remaining classes only carry data and at most start
 * with an empty list.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using ssk.Model;
using ssk.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.QuestionBank
{
    /// <summary>
    /// Of its properties, only Title_Imgs and QuestionImageUrlList raise change notifications, and
    /// only from their setters; the rest are plain auto-properties or a setter that stays silent.
    /// </summary>
    public class EditorQuestionBankModel : abstractBaseInfo
    {
        public string KeyId { get; set; }

        /// <summary>
        /// 解析
        /// </summary>
        public string Analysis { get; set; }

        /// <summary>
        /// 知识点
        /// </summary>
        public string Knowledge { get; set; }

        /// <summary>
        /// 题型
        /// </summary>
        public CubeQuestionPatternEnum QuestionType { get; set; }

        /// <summary>
        /// 题目
        /// </summary>
        public string Title { get; set; }

        private string _title_Imgs;
        /// <summary>
        /// 题目图片
        /// </summary>
        public string Title_Imgs
        {
            get { return _title_Imgs; }
            // Setting Title_Imgs after QuestionImageUrlList has been read does not rebuild that
            // list. The list reflects the string as it was on its first read, or on the first read
            // after the list was set to null.
            set
            {
                _title_Imgs = value;
                NotifyPropertyChanged("Title_Imgs");
            }
        }

        private ObservableCollection<ImageUrlModel> _questionImageUrlList;
        public ObservableCollection<ImageUrlModel> QuestionImageUrlList
        {
            get
            {
                // Built lazily: the first read parses Title_Imgs, and later reads return the same
                // collection until the setter replaces it. Setting it to null makes the next read
                // parse the string again; lazy creation itself raises no notification.
                if (_questionImageUrlList == null)
                {
                    _questionImageUrlList = new ObservableCollection<ImageUrlModel>();
                    if (!string.IsNullOrWhiteSpace(Title_Imgs))
                    {
                        var list = Title_Imgs.Split(',').ToList();
                        foreach (var item in list)
                        {
                            // Empty pieces from doubled or trailing commas are skipped, so
                            // "a.png,,b.png," yields two items, a.png and b.png. Pieces made only
                            // of spaces are not empty and are kept.
                            if (string.IsNullOrEmpty(item))
                                continue;
                            // Items built from the string keep IsLocalImage false. Each gets this
                            // model's RemoveImageCommand, so removing an image acts on this
                            // question's list.
                            _questionImageUrlList.Add(new ImageUrlModel() { Url = item, RemoveImageCommand = RemoveImageCommand });
                        }
                    }
                }
                return _questionImageUrlList;
            }
            set
            {
                _questionImageUrlList = value;
                NotifyPropertyChanged("QuestionImageUrlList");
            }
        }

        /// <summary>
        /// 移除界面显示图片地址的集合命令
        /// </summary>
        private RelayCommand removeImageCommand = null;
        public ICommand RemoveImageCommand
        {
            get
            {
                // Created once and reused. The lambda reads QuestionImageUrlList each time it
                // runs, so it acts on whichever collection the property holds then, and it builds
                // that collection if it is still null.
                if (removeImageCommand == null)
                {
                    removeImageCommand = new RelayCommand((param) =>
                    {
                        // A parameter that is not an ImageUrlModel is ignored, and one not in the
                        // list leaves it unchanged because Remove just returns false. Removal does
                        // not rewrite Title_Imgs, so the string and the list can differ
                        // afterwards.
                        if (param is ImageUrlModel)
                        {
                            QuestionImageUrlList.Remove((ImageUrlModel)param);
                        }
                    });
                }
                return removeImageCommand;
            }
        }

        /// <summary>
        /// 项目训练语句Id，ProjectTaskStructure
        /// </summary>
        public int StructId { get; set; }

        /// <summary>
        /// “项目训练，结构，题目”这样的结构
        /// </summary>
        public string StructTitle { get; set; }

        /// <summary>
        /// 认知程度
        /// </summary>
        public CognitionEnum Cognition { get; set; }

        /// <summary>
        /// 编程要求
        /// </summary>
        public string QuestionStem { get; set; }

        /// <summary>
        /// Starts as an empty collection. The setter replaces it without raising a change
        /// notification, so a view bound to Options only sees the new collection if it reads the
        /// property again.
        /// </summary>
        private ObservableCollection<EditorQuestionOption> _options = new ObservableCollection<EditorQuestionOption>();
        public ObservableCollection<EditorQuestionOption> Options
        {
            get { return _options; }
            set
            {
                _options = value;
            }
        }

        /// <summary>
        /// 答案
        /// </summary>
        public string Answer { get; set; }

        /// <summary>
        /// 难度
        /// </summary>
        public double Difficulty { get; set; }
    }

    /// <summary>
    /// One answer option in the editor. Order, Title, Images and IsAnswer notify bindings on
    /// change, while the up, down, delete and image-choice commands are assigned by the owner and
    /// stay null until then.
    /// </summary>
    public class EditorQuestionOption : abstractBaseInfo
    {
        int _order;
        /// <summary>
        /// 顺序
        /// </summary>
        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                _order = value;
                NotifyPropertyChanged("Order");
            }
        }

        string _title;
        /// <summary>
        /// 选项显示内容
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        string _images;
        /// <summary>
        /// 选项图片地址
        /// </summary>
        public string Images
        {
            get
            {
                return _images;
            }
            set
            {
                _images = value;
                NotifyPropertyChanged("Images");
            }
        }

        private ObservableCollection<ImageUrlModel> _optionImageUrlList;
        /// <summary>
        /// 选项图片路径集合
        /// </summary>
        public ObservableCollection<ImageUrlModel> OptionImageUrlList
        {
            get
            {
                // Same lazy parse as the question's image list, but empty pieces are not skipped
                // here: Images "a.png,,b.png" yields three items, the middle one with an empty
                // Url.
                if (_optionImageUrlList == null)
                {
                    _optionImageUrlList = new ObservableCollection<ImageUrlModel>();
                    if (!string.IsNullOrWhiteSpace(Images))
                    {
                        var list = Images.Split(',').ToList();
                        foreach (var item in list)
                        {
                            _optionImageUrlList.Add(new ImageUrlModel() { Url = item, RemoveImageCommand = RemoveImageCommand });
                        }
                    }
                }
                return _optionImageUrlList;
            }
            set
            {
                _optionImageUrlList = value;
                NotifyPropertyChanged("OptionImageUrlList");
            }
        }

        /// <summary>
        /// 移除界面显示图片地址的集合命令
        /// </summary>
        private RelayCommand removeImageCommand = null;
        public ICommand RemoveImageCommand
        {
            get
            {
                if (removeImageCommand == null)
                {
                    // Removes the given ImageUrlModel from this option's own list, not the
                    // question's list. Images is left as it was.
                    removeImageCommand = new RelayCommand((param) =>
                    {
                        if (param is ImageUrlModel)
                        {
                            OptionImageUrlList.Remove((ImageUrlModel)param);
                        }
                    });
                }
                return removeImageCommand;
            }
        }

        bool _isAnswer;
        /// <summary>
        /// 是否为答案
        /// </summary>
        public bool IsAnswer
        {
            get
            {
                return _isAnswer;
            }
            set
            {
                _isAnswer = value;
                NotifyPropertyChanged("IsAnswer");
            }
        }

        /// <summary>
        /// 上移
        /// </summary>
        public ICommand UpCommand { get; set; }

        /// <summary>
        /// 下移
        /// </summary>
        public ICommand DownCommand { get; set; }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// 选择图片
        /// </summary>
        public ICommand ChoiceImageCommand { get; set; }
    }

    /// <summary>
    /// Plain holder without change notification, so later edits to its properties are not announced
    /// to a bound view. The editor models set Url and RemoveImageCommand when they parse a string.
    /// </summary>
    public class ImageUrlModel
    {
        /// <summary>
        /// 是否为本地图片显示路径
        /// </summary>
        public bool IsLocalImage { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 移除界面显示图片地址的集合命令
        /// </summary>
        public ICommand RemoveImageCommand { get; set; }
    }

    public class EditorQuestionBankStem
    {
        /// <summary>
        /// 题目
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 题目图片地址拼接 逗号分割
        /// </summary>
        public string Title_Imgs { get; set; }

        /// <summary>
        /// 试题类型
        /// </summary>
        public CubeQuestionPatternEnum Type { get; set; }

        /// <summary>
        /// 选项列表
        /// </summary>
        public List<EditorQuesbankOptions> Options { get; set; }

        /// <summary>
        /// 解析
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// Options starts as an empty list so callers can add options without a null check.
        /// </summary>
        public EditorQuestionBankStem()
        {
            Options = new List<EditorQuesbankOptions>();
        }
    }

    public class EditorQuesbankOptions
    {
        /// <summary>
        /// 选项顺序
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// 选项显示内容
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 选项显示图片地址
        /// </summary>
        public string Images { get; set; }
    }

    /// <summary>
    /// Detached copy of an EditorQuestionBankModel: plain values plus new option and image objects,
    /// with no commands and no change notifications, so later edits on either side do not reach the
    /// other.
    /// </summary>
    public class Window732EditorQuestionBankModel
    {
        public Window732EditorQuestionBankModel(EditorQuestionBankModel model)
        {
            this.Analysis = model.Analysis;
            this.Answer = model.Answer;
            this.Cognition = model.Cognition;
            this.KeyId = model.KeyId;
            this.Knowledge = model.Knowledge;
            this.Options = new ObservableCollection<Window732EditorQuestionOption>();
            // Reading each option's OptionImageUrlList here builds that list on the source option
            // if it was never read. Image entries therefore come from the lists, including any
            // removals, while Images is copied as the raw string.
            foreach (var item in model.Options)
            {
                Window732EditorQuestionOption option = new Window732EditorQuestionOption()
                {
                    Images = item.Images,
                    IsAnswer = item.IsAnswer,
                    Order = item.Order,
                    Title = item.Title
                };
                foreach (var ee in item.OptionImageUrlList)
                {
                    // Only IsLocalImage and Url are carried over; the source item's
                    // RemoveImageCommand is dropped.
                    option.OptionImageUrlList.Add(new Window732ImageUrlModel() { IsLocalImage = ee.IsLocalImage, Url = ee.Url });
                }
                this.Options.Add(option);
            }
            // Items go into the collection created by the field initializer. Title_Imgs is copied
            // separately below and never parsed here, so the order of these steps does not change
            // the result.
            foreach (var item in model.QuestionImageUrlList)
            {
                this.QuestionImageUrlList.Add(new Window732ImageUrlModel() { IsLocalImage = item.IsLocalImage, Url = item.Url });
            }
            this.QuestionStem = model.QuestionStem;
            this.QuestionType = model.QuestionType;
            this.StructId = model.StructId;
            this.StructTitle = model.StructTitle;
            this.Title = model.Title;
            this.Title_Imgs = model.Title_Imgs;
            this.Difficulty = model.Difficulty;
        }

        public string KeyId { get; set; }

        /// <summary>
        /// 解析
        /// </summary>
        public string Analysis { get; set; }

        /// <summary>
        /// 知识点
        /// </summary>
        public string Knowledge { get; set; }

        /// <summary>
        /// 题型
        /// </summary>
        public CubeQuestionPatternEnum QuestionType { get; set; }

        /// <summary>
        /// 题目
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 难度
        /// </summary>
        public double Difficulty { get; set; }

        private string _title_Imgs;
        /// <summary>
        /// 题目图片
        /// </summary>
        public string Title_Imgs
        {
            get { return _title_Imgs; }
            set
            {
                _title_Imgs = value;
            }
        }

        private ObservableCollection<Window732ImageUrlModel> _questionImageUrlList = new ObservableCollection<Window732ImageUrlModel>();
        public ObservableCollection<Window732ImageUrlModel> QuestionImageUrlList
        {
            get
            {
                return _questionImageUrlList;
            }
            set
            {
                _questionImageUrlList = value;
            }
        }

        /// <summary>
        /// 项目训练语句Id，ProjectTaskStructure
        /// </summary>
        public int StructId { get; set; }

        /// <summary>
        /// “项目训练，结构，题目”这样的结构
        /// </summary>
        public string StructTitle { get; set; }

        /// <summary>
        /// 认知程度
        /// </summary>
        public CognitionEnum Cognition { get; set; }

        /// <summary>
        /// 编程要求
        /// </summary>
        public string QuestionStem { get; set; }

        private ObservableCollection<Window732EditorQuestionOption> _options = new ObservableCollection<Window732EditorQuestionOption>();
        public ObservableCollection<Window732EditorQuestionOption> Options
        {
            get { return _options; }
            set
            {
                _options = value;
            }
        }

        /// <summary>
        /// 答案
        /// </summary>
        public string Answer { get; set; }

    }

    /// <summary>
    /// Plain copy of one option. Its image list exists empty from construction and is filled by the
    /// Window732EditorQuestionBankModel constructor.
    /// </summary>
    public class Window732EditorQuestionOption
    {
        int _order;
        /// <summary>
        /// 顺序
        /// </summary>
        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                _order = value;
            }
        }

        string _title;
        /// <summary>
        /// 选项显示内容
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        string _images;
        /// <summary>
        /// 选项图片地址
        /// </summary>
        public string Images
        {
            get
            {
                return _images;
            }
            set
            {
                _images = value;
            }
        }

        private ObservableCollection<Window732ImageUrlModel> _optionImageUrlList = new ObservableCollection<Window732ImageUrlModel>();
        /// <summary>
        /// 选项图片路径集合
        /// </summary>
        public ObservableCollection<Window732ImageUrlModel> OptionImageUrlList
        {
            get
            {
                return _optionImageUrlList;
            }
            set
            {
                _optionImageUrlList = value;
            }
        }

        bool _isAnswer;
        /// <summary>
        /// 是否为答案
        /// </summary>
        public bool IsAnswer
        {
            get
            {
                return _isAnswer;
            }
            set
            {
                _isAnswer = value;
            }
        }

    }

    public class Window732ImageUrlModel
    {
        /// <summary>
        /// 是否为本地图片显示路径
        /// </summary>
        public bool IsLocalImage { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string Url { get; set; }
    }

    public class OprStructModel
    {
        public int Id { get; set; }

        public string Title { get; set; }
    }

    /// <summary>
    /// Flat shape of a choice question with lower-case member names. Here cognition is an int
    /// instead of CognitionEnum, and image addresses are string arrays instead of comma-joined
    /// strings.
    /// </summary>
    public class OutChoiceQueModel
    {
        /// <summary>
        /// 试题唯一编码
        /// </summary>   
        public string keyid { get; set; }
        /// <summary>
        /// 题型
        /// </summary>           
        public CubeQuestionPatternEnum type { get; set; }
        /// <summary>
        /// 题目标题
        /// </summary>           
        public string bankquestitle { get; set; }

        /// <summary>
        /// 试题所包含的图片地址
        /// </summary>           
        public string[] quesimgs { get; set; }
        /// <summary>
        /// 试题解析
        /// </summary>           
        public string analysis { get; set; }
        /// <summary>
        /// 认知程度
        /// </summary>
        public int cognition { get; set; }

        /// <summary>
        /// Starts as an empty list so options can be added directly after construction.
        /// </summary>
        public List<OutOption> items { get; set; } = new List<OutOption>();
    }

    public class OutOption
    {
        /// <summary>
        /// 选项唯一编码
        /// </summary>
        public string tid { get; set; }
        /// <summary>
        /// 选项
        /// </summary>          
        public int value { get; set; }
        /// <summary>
        /// 选项标题
        /// </summary>          
        public string optiontitle { get; set; }
        /// <summary>
        /// 选项是否为正确答案
        /// </summary>
        public bool isanswer { get; set; }
        /// <summary>
        /// 表示选项图片url
        /// </summary>      
        public string[] optionimgs { get; set; }

    }


}
