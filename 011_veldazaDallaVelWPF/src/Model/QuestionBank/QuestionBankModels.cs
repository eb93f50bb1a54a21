using Newtonsoft.Json;
using ssk.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.QuestionBank
{
    /// <summary>
    /// 题库模型
    /// </summary>
    public class QuestionBankModel : abstractBaseInfo
    {
        /// <summary>
        /// Both backing fields cache the parsed JSON, so QuestionStem and Answer are parsed at most
        /// once per successful read.
        /// </summary>
        private QuestionBankStem _questionModel;
        private QuestionBankAnswer _answerModel;
        /// <summary>
        /// Label shown before the correct answer; it starts with this text and is not derived from
        /// Answer.
        /// </summary>
        public String AnswerContent { get; set; } = "正确答案：";
        /// <summary>
        /// 题目Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 题目类型  1-单选，2-多选，3-判断，4-填空，5-简答',
        /// </summary>
        public CubeQuestionPatternEnum QuestionType { get; set; }
        /// <summary>
        ///题目
        /// </summary>
        public string QuestionStem { get; set; }
        /// <summary>
        /// 答案对象
        /// </summary>
        public QuestionBankStem QuestionModel
        {
            get
            {
                // If deserializing yields null, the cache stays empty and the next read parses
                // QuestionStem again.
                if (_questionModel == null)
                {
                    // Once cached, later changes to QuestionStem are not reflected here unless
                    // QuestionModel is first set back to null.
                    _questionModel = QuestionStem == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<QuestionBankStem>(QuestionStem);
                }
                return _questionModel;
            }
            set
            {
                // Setting this does not write QuestionStem back, so the object and the JSON string
                // can diverge.
                _questionModel = value;
            }
        }

        /// <summary>
        /// 答案
        /// </summary>
        public string Answer { get; set; }
        /// <summary>
        /// 答案对象
        /// </summary>
        public QuestionBankAnswer AnswerModel
        {
            get {
                // Same lazy caching as QuestionModel: a null result is retried on the next read.
                if (_answerModel == null)
                {
                    // Later edits to Answer are ignored once a parsed object is cached.
                    _answerModel = Answer == null ? new QuestionBankAnswer() : Newtonsoft.Json.JsonConvert.DeserializeObject<QuestionBankAnswer>(Answer);
                }
                return _answerModel;
            }
            set
            {
                // Assigning the object leaves the Answer string unchanged.
                _answerModel = value;
            }
        }
        /// <summary>
        /// 解析
        /// </summary>
        public string Analysis { get; set; }
        /// <summary>
        /// 难度
        /// </summary>
        public double Difficulty { get; set; }
        /// <summary>
        /// 区分度
        /// </summary>
        public int Distinction { get; set; }
        /// <summary>
        /// 认知维度'1-识记,2-理解,3-应用,4-分析,5-评价,6-创造',
        /// </summary>
        public CognitionEnum Cognition { get; set; }
        /// <summary>
        /// 重复使用次数
        /// </summary>
        public int UseCount { get; set; }
        /// <summary>
        /// 推荐等级（关联知识点联动关系，知识点关联多少班级，该题目的推荐等级为多少）
        /// </summary>
        public int RecommendLevel { get; set; }
        /// <summary>
        /// 题目类型;题库类型 0-教师个人题库;1-企业题库（不允许教师出题时调取）;',
        /// </summary>
        public QuestionBankTypeEnum QuestionBankType { get; set; }
        /// <summary>
        /// 企业Id
        /// </summary>
        public int EnterpriseId { get; set; }
        /// <summary>
        /// 知识点
        /// </summary>
        public string Knowledge { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// 题库目录Id
        /// </summary>
        public int StructureId { get; set; }
        /// <summary>
        /// 题库目录标题
        /// </summary>
        public string StructureTitle { get; set; }
        /// <summary>
        /// 选择编辑题库
        /// </summary>
        private bool _isChoice;
        /// <summary>
        /// Only this property and the option Title and image raise change notification; the other
        /// fields will not refresh a bound view if changed after binding.
        /// </summary>
        public bool IsChoice
        {
            get { return _isChoice; }
            set { _isChoice = value; NotifyPropertyChanged("IsChoice"); }
        }

        /// <summary>
        /// 编辑题目
        /// </summary>
        public ICommand EditorCommand { get; set; }
        /// <summary>
        /// 删除题目
        /// </summary>
        public ICommand DeleteCommand { get; set; }
        /// <summary>
        /// 选择题目
        /// </summary>
        public ICommand ChoiceCommand { get; set; }

        public ICommand RemoveCommand { get; set; }
    }
    /// <summary>
    /// 题库题干
    /// </summary>
    public class QuestionBankStem : abstractBaseInfo
    {
        /// <summary>
        /// 显示排序
        /// </summary>
        public int Num { get; set; }
        /// <summary>
        /// 题目内容
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 题目内容图片
        /// </summary>
        public string Title_Imgs { get; set; }
        /// <summary>
        /// 题目内容图片
        /// </summary>
        public List<string> QuestionImageUrlList
        {
            // Null gives null, not an empty list, so bindings must handle both.
            get {
                if (Title_Imgs == null)
                {
                    return null;
                }
                // Any non-null string is split on commas, for example "a.png,b.png" gives two
                // items. An empty string gives one empty entry, and spaces after commas are kept.
                return Title_Imgs?.Split(',')?.ToList(); }
        }
        /// <summary>
        /// 题目类型枚举
        /// </summary>
        public CubeQuestionPatternEnum Type { get; set; }
        /// <summary>
        /// 选项列表
        /// </summary>
        public List<QuesbankOptions> Options { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        public QuestionBankStem()
        {
            // New instances start with an empty Options list; JSON that carries Options can
            // replace it.
            Options = new List<QuesbankOptions>();
        }
    }
    /// <summary>
    /// 题库选项
    /// </summary>
    public class QuesbankOptions : abstractBaseInfo
    {
        /// <summary>
        /// 选项标题 A B C D 
        /// </summary>
        public string OptionTitle { get; set; }
        /// <summary>
        /// 显示序号
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// 题目内容
        /// </summary>
        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                // Notifies so option text edited in place refreshes the view.
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 图片列表
        /// </summary>
        public List<string> OptionImageUrlList
        {
            get
            {
                // Same rule as the stem images: null gives null, and "" gives one empty entry.
                if (Images == null)
                {
                    return null;
                }
                return Images?.Split(',')?.ToList();
            }
        }
        /// <summary>
        /// 显示的图片
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage _optionBitmapImage;
        public System.Windows.Media.Imaging.BitmapImage OptionBitmapImage
        {
            get { return _optionBitmapImage; }
            // Not filled here; the notification lets an image loaded later appear in the bound
            // view.
            set
            {
                _optionBitmapImage = value;
                NotifyPropertyChanged("OptionBitmapImage");
            }
        }
        /// <summary>
        /// 是否是正常答案
        /// </summary>
        public bool IsAnswer { get; set; }
    }
    /// <summary>
    /// 题目答案
    /// </summary>
    public class QuestionBankAnswer
    {
        /// <summary>
        /// 选项答案
        /// </summary>
        public List<QuesAnswer> OptionAnswers { get; set; }
        /// <summary>
        /// 判断答案
        /// </summary>
        public int JudgeAnswer { get; set; }
        /// <summary>
        /// 主观答案
        /// </summary>
        public List<QuesAnswer> OtherAnswer { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        public QuestionBankAnswer()
        {
            // Both lists start empty so callers can add answers without a null check.
            OptionAnswers = new List<QuesAnswer>();
            OtherAnswer = new List<QuesAnswer>();
        }
    }
    /// <summary>
    /// 题目答案
    /// </summary>
    public class QuesAnswer
    {
        /// <summary>
        /// 答案内容
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 选项真确答案序号,客观题使用
        /// </summary>
        public int Order { get; set; }
    }
}
