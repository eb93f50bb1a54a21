/*
 * Holds one user's answer record for a course exercise: the exercise name, score against total,
 * time limit and the answered questions. Only ScoreVisibility raises a change notification, so a
 * view can show or hide scores after loading.
 */
using System.Collections.Generic;
using System.Windows;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class ExerciseAnswerRecords:ssk.Model.abstractBaseInfo
    {
        /// <summary>
        /// Starts Visible, so scores show unless something hides them.
        /// </summary>
        private Visibility _scoreVisibility = Visibility.Visible;
        public Visibility ScoreVisibility
        {
            get 
            {
                return _scoreVisibility;
            }
            set
            {
                _scoreVisibility = value;
                NotifyPropertyChanged("ScoreVisibility");
            }
        }

        /// <summary>
        /// 课程练习名称
        /// </summary>
        public string CubeExerciseName { get; set; }


        /// <summary>
        /// 得分
        /// </summary>
        public decimal Score { get; set; }

        /// <summary>
        /// 计时时间
        /// </summary>
        public int TimeLimit { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 总分
        /// </summary>
        public decimal TotalScore { get; set; }

        /// <summary>
        /// 题集合
        /// </summary>
        public IList<QuestionModel> QuestionModels { get; set; }
    }
}
