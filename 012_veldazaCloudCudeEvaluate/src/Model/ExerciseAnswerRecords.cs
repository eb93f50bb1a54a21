/*
 * Holds one exercise record (name, total score, time limit, user and its questions) together with
 * per-question and per-option view models for display. QuestionModel derives its display strings
 * from Pattern, Name, JudgeAnswer and its Options: DocumentStr shows the text of document-only
 * items, PatternStr gives the type label and letters the option names the first time a given list
 * is read, and AnswerStr builds the correct-answer text. IsPreView and QuestionBitmapImage call
 * NotifyPropertyChanged when set; the other properties raise nothing. OpenImageCommand hands the
 * question's Url to the shell when a local file exists there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace veldaza.CloudCude.Evaluate.Model
{
    /// <summary>
    /// Filled by ExerciseEvaluationViewModel.PreViewQuestion from the current page data, where
    /// UserName is set to an empty string.
    /// </summary>
    public class ExerciseAnswerRecords
    {
        public string CubeExerciseName { get; set; }

        public decimal Score { get; set; }

        public int TimeLimit { get; set; }

        public string UserName { get; set; }

        public IList<QuestionModel> QuestionModels { get; set; }

    }

    public class QuestionModel: ssk.Model.abstractBaseInfo
    {
        #region 字段

        private bool _isPreView;
        private System.Windows.Media.Imaging.BitmapImage _questionBitmapImage;
        private veldaza.DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum _pattern;
        /// <summary>
        /// Remembers the Options list that already got letter prefixes; the comparison is by
        /// reference, so assigning a new list causes prefixing again, while changing items inside
        /// the same list does not.
        /// </summary>
        private IList<Option> _prefixedOptions;

        #endregion 字段


        #region 属性


        /// <summary>
        /// 是否评测试题
        /// </summary>
        public bool IsPreView
        {
            get { return _isPreView; }
            set { _isPreView = value; NotifyPropertyChanged("IsPreView"); }
        }

        public int Id { get; set; }

        public string Name { get; set; }
        public System.Windows.Media.Imaging.BitmapImage QuestionBitmapImage
        {
            get { return _questionBitmapImage; }
            set { _questionBitmapImage = value; NotifyPropertyChanged("QuestionBitmapImage"); }
        }

        /// <summary>
        /// 判断错
        /// </summary>
        public bool Checked_0 { get; set; }

        /// <summary>
        /// 判断对
        /// </summary>
        public bool Checked_1 { get; set; }

        /// <summary>
        /// 文档说明
        /// </summary>
        public string DocumentStr
        {
            get
            {
                // For DocumentOnly items the preview puts the item's document text into Name, so
                // this returns that text; every other pattern yields null.
                if (Pattern == DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.DocumentOnly)
                {
                    return Name;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 试题类型名称
        /// </summary>
        public string PatternStr
        {
            // Options must be set, and there can be at most 26 of them, one per letter. The first read
            // for a given Options list prefixes each option name once; for example, "x" becomes "A、x".
            get
            {
                string str = string.Empty;

                // Because the reference check sits in the loop condition, later reads with the
                // same list run the body zero times; option 0 takes the letter at index 0 (A),
                // option 1 takes B, and so on.
                for (int i = 0; !ReferenceEquals(_prefixedOptions, Options) && i < Options.Count; i++)
                {
                    this.Options[i].Name = GlobalsModel.QuestionOptionHead[i] + "、" + this.Options[i].Name;
                }
                _prefixedOptions = Options;
                // DocumentOnly, PictureOnly and any other pattern match no case and return an
                // empty string.
                switch (Pattern)
                {
                    case DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.SingleChoice:
                        str = "（单选题）";
                        break;
                    case DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.MultipleChoice:
                        str = "（多选题）";
                        break;
                    case DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.Judgement:
                        str = "（判断题）";
                        break;
                    case DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.Filling:
                        str = "（填空题）";
                        break;
                }
                return str;
            }
        }

        public string AnswerStr
        {
            get
            {
                // For choice patterns each option flagged IsAnswer adds its letter and a space;
                // e.g. options 0 and 2 flagged gives "正确答案：A C ". Judgement adds the text for
                // JudgeAnswer, and all other patterns return only the prefix.
                StringBuilder str = new StringBuilder("正确答案：");
                switch (Pattern)
                {
                    case DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.SingleChoice:
                    case DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.MultipleChoice:
                        // Options must be non-null for choice patterns, and an index past 25 has
                        // no letter in QuestionOptionHead, so the lookup throws.
                        for (int i = 0; i < this.Options.Count; i++)
                        {
                            if (Options[i].IsAnswer)
                            {
                                str.Append(GlobalsModel.QuestionOptionHead[i]);
                                str.Append(" ");
                            }
                        }
                        break;
                    case DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.Judgement:
                        if (this.JudgeAnswer)
                        {
                            str.Append("正确");
                        }
                        else
                        {
                            str.Append("错误");
                        }
                        break;
                    default:
                        break;
                }
                return str.ToString();
            }
        }

        public bool IsRight { get; set; }

        /// <summary>
        /// 判断题答案
        /// </summary>
        public bool JudgeAnswer { get; set; }

        /// <summary>
        /// Unlike IsPreView, setting Pattern raises no change notification, so bound texts such as
        /// PatternStr and AnswerStr are not refreshed by it.
        /// </summary>
        public DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum Pattern
        {
            get { return _pattern; }
            set { _pattern = value; }
        }

        public decimal Score { get; set; }

        public int ShowOrder { get; set; }

        public string Url { get; set; }

        public IList<Option> Options { get; set; }

        #endregion 属性

        #region 命令

        private RelayCommand _openImageCommand;
        public System.Windows.Input.ICommand OpenImageCommand
        {
            get
            {
                // The command is created on first read and then reused; Process.Start runs only
                // when File.Exists finds a local file at Url, so web addresses and missing files
                // do nothing.
                return _openImageCommand ?? (_openImageCommand = new RelayCommand(param =>
                {
                    if (System.IO.File.Exists(this.Url))
                    {
                        System.Diagnostics.Process.Start(this.Url);
                    }
                }));
            }
        }


        #endregion 命令
    }
}
