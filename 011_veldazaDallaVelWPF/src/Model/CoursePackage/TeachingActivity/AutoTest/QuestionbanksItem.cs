/*
 * Models one question type in automatic selection, binding the number of questions available, the
 * number to pick, the score per question and the resulting total. Setting QuestionNumber resets
 * AutoQuestionNumber to the same value. AutoQuestionNumber is capped at QuestionNumber. Each
 * change to AutoQuestionNumber or Score recomputes TotalScore as Score × AutoQuestionNumber. Order
 * of assignment matters: setting QuestionNumber after AutoQuestionNumber overwrites the chosen
 * count.
 */
using veldaza.DallaVel.WPF.Model.QuestionBank;
using ssk.Model;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.AutoTest
{
    /// <summary>
    /// 自动选题类型以及数量
    /// </summary>
    public class QuestionbanksItem : abstractBaseInfo
    {
        /// <summary>
        /// 类型
        /// </summary>
        public CubeQuestionPatternEnum QuestionType { get; set; }

        /// <summary>
        /// 类型对应的题目总数
        /// </summary>
        private int _questionNumber;
        /// <summary>
        /// 类型对应的题目总数
        /// </summary>
        public int QuestionNumber
        {
            get
            {
                return _questionNumber;
            }
            set
            {
                _questionNumber = value;
                // Every available question of the type is picked by default. For example,
                // QuestionNumber 8 sets AutoQuestionNumber to 8, giving TotalScore 40 with the
                // default score of 5. This setter raises no notification for QuestionNumber
                // itself.
                AutoQuestionNumber = value;
            }
        }

        /// <summary>
        /// 类型对应的自动选题数
        /// </summary>
        private int _autoQuestionNumber;
        /// <summary>
        /// 类型对应的自动选题数
        /// </summary>
        public int AutoQuestionNumber
        {
            get
            {
                return _autoQuestionNumber;
            }
            set
            {
                // Counts above the available total are clamped: with QuestionNumber 8, entering 12
                // stores 8. Only an upper bound is applied here.
                if (value > QuestionNumber)
                {
                    _autoQuestionNumber = QuestionNumber;
                }
                else
                {
                    _autoQuestionNumber = value;
                }
                // TotalScore uses the clamped count, for example 5 × 8 = 40. The
                // AutoQuestionNumber notification is raised afterwards, so a bound box that
                // received 12 shows 8.
                TotalScore = Score * _autoQuestionNumber;
                NotifyPropertyChanged("AutoQuestionNumber");
            }
        }

        /// <summary>
        /// 类型对应的分值
        /// </summary>
        private double _score = 5;
        /// <summary>
        /// 类型对应的分值
        /// </summary>
        public double Score
        {
            get { return _score; }
            set
            {
                _score = value;
                // This reads the AutoQuestionNumber property, so the total always uses the already
                // clamped count.
                TotalScore = _score * AutoQuestionNumber;
                NotifyPropertyChanged("Score");
            }
        }

        private double _totalScore;

        /// <summary>
        /// 类型对应的总和
        /// </summary>
        public double TotalScore
        {
            get { return _totalScore; }
            set
            {
                _totalScore = value;
                NotifyPropertyChanged("TotalScore");
            }
        }

        /// <summary>
        /// 自动选出的题目ID集合
        /// </summary>
        public List<string> QuestionIds { get; set; }

        public QuestionbanksItem()
        {
            // QuestionIds starts empty rather than null.
            QuestionIds = new List<string>();
        }
    }
}
