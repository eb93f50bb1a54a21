/*
 * Represents one exercise question for display and review, with its options, score, answer and
 * image. PatternStr builds the type label and, as a side effect, puts each option's head from
 * GlobalVariable.QuestionOptionHead in front of its Name. AnswerStr builds the correct-answer line
 * from the options or from JudgeAnswer. Both are computed on every read. OpenImageCommand opens
 * the question's image file the same way Option does.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using ssk.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class QuestionModel : abstractBaseInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool Checked_0 { get; set; }

        public bool Checked_1 { get; set; }

        public bool IsRight { get; set; }

        public bool? JudgeAnswer { get; set; }

        public CubeQuestionPatternEnum Pattern { get; set; }

        public decimal Score { get; set; }

        public int ShowOrder { get; set; }

        public string Url { get; set; }

        public IList<Option> Options { get; set; }

        /// <summary>
        /// IsPreView and ScoreVisibility announce changes, so the view can switch modes after
        /// loading.
        /// </summary>
        private bool _isPreView;
        /// <summary>
        /// 是否在预览模式下
        /// </summary>
        public bool IsPreView
        {
            get { return _isPreView; }
            set 
            {
                _isPreView = value;
                NotifyPropertyChanged("IsPreView");
            }
        }

        private BitmapImage _questionBitmapImage;
        /// <summary>
        /// 题目对应的BitmapImage
        /// </summary>
        public BitmapImage QuestionBitmapImage
        {
            get { return _questionBitmapImage; }
            set 
            {
                _questionBitmapImage = value;
                NotifyPropertyChanged("QuestionBitmapImage");
            }
        }

        public string DocumentStr
        {
            get
            {
                // Returns Name only for Document questions and null for every other pattern, so a
                // binding can show document text without a separate flag.
                if (this.Pattern == CubeQuestionPatternEnum.Document) return this.Name;
                else return null;
            }
        }
        /// <summary>
        /// 拼接名称字符串
        /// </summary>
        public string PatternStr
        {
            get
            {
                string strPatternStr = string.Empty;
                // Expects Options to be set, and QuestionOptionHead to hold at least as many
                // entries as there are options. Each option name gets its head plus "、" in front
                // unless that text already appears in it, so reading PatternStr again adds no
                // second prefix.
                for (int i = 0; i < Options.Count; i++)
                {
                    if (!Options[i].Name.Contains(GlobalVariable.QuestionOptionHead[i] + "、"))
                    {
                        Options[i].Name = GlobalVariable.QuestionOptionHead[i] + "、" + Options[i].Name;
                    }
                }

                // Single, Multiple, Judge and Fill get a label; Document or any other pattern
                // leaves the empty string.
                switch (Pattern)
                {
                    case CubeQuestionPatternEnum.Single:
                        strPatternStr = "（单选题）";
                        break;
                    case CubeQuestionPatternEnum.Multiple:
                        strPatternStr = "（多选题）";
                        break;
                    case CubeQuestionPatternEnum.Judge:
                        strPatternStr = "（判断题）";
                        break;
                    case CubeQuestionPatternEnum.Fill:
                        strPatternStr = "（填空题）";
                        break;
                }

                return strPatternStr;
            }
        }

        /// <summary>
        /// 获得正确答案字符串
        /// </summary>
        public string AnswerStr
        {
            get
            {
                StringBuilder stb = new StringBuilder("正确答案：");

                switch (Pattern)
                {
                    case CubeQuestionPatternEnum.Single:
                    case CubeQuestionPatternEnum.Multiple:
                        // Lists the head of each correct option followed by a space. For example,
                        // correct options at index 0 and 2 give the prefix, then head 0, a space,
                        // head 2 and a space.
                        for (int i = 0; i < Options.Count; i++)
                        {
                            if (Options[i].IsAnswer)
                            {
                                stb.Append(GlobalVariable.QuestionOptionHead[i]);
                                stb.Append(" ");
                            }
                        }
                        break;
                    case CubeQuestionPatternEnum.Judge:
                        // A Judge question with no stored answer returns an empty string, without
                        // the "正确答案：" prefix.
                        if (!JudgeAnswer.HasValue)
                        {
                            return "";
                        }
                        if (JudgeAnswer.Value)
                        {
                            stb.Append("正确");
                        }
                        else
                        {
                            stb.Append("错误");
                        }
                        break;
                }

                // Other patterns, such as Fill, return only the prefix.
                return stb.ToString();
            }
        }

        private Visibility _scoreVisibility = Visibility.Visible;
        public Visibility ScoreVisibility
        {
            get { return _scoreVisibility; }
            set 
            {
                _scoreVisibility = value;
                NotifyPropertyChanged("ScoreVisibility");
            }
        }

        public System.Windows.Input.ICommand OpenImageCommand
        {
            get
            {
                // Created once on first read and reused; the command parameter is ignored.
                if (_openImageCommand == null)
                    _openImageCommand = new RelayCommand(param => this.OpenImage());
                return _openImageCommand;
            }
        }
        /// <summary>
        /// 打开该图片
        /// </summary>
        private void OpenImage()
        {
            try
            {
                // A blank Url or a file that does not exist is ignored; otherwise the path goes to
                // Process.Start. Any exception is logged to the "Error" logger, not rethrown.
                if (string.IsNullOrWhiteSpace(Url)) return;
                if (!File.Exists(Url)) return;
                Process.Start(Url);
            }
            catch (Exception ex)
            {
                var logs = log4net.LogManager.GetLogger("Error");
                logs.Error(ex.Message, ex);
            }
        }

        public QuestionModel()
        {

        }

        private RelayCommand _openImageCommand = null;
    }
}
