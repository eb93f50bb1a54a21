/*
 * Provides a bindable score level row used to add, edit and delete a course's score levels. Score
 * is the single source for two display values: signed text in ViewScore and a colour in
 * ViewScoreColorBrush. The Score setter raises notifications for all three, so the number and its
 * colour refresh together. IsAddCommand and the commands are plain properties filled in by the
 * owner.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity
{
    public class CourseScoreLevelsModel : ssk.Model.abstractBaseInfo
    {
        public int LevelId { get; set; }

        private int _score;
        public int Score
        {
            get { return _score; }
            set
            {
                _score = value;
                NotifyPropertyChanged("Score");
                // The computed properties have no setters of their own. Without these two
                // notifications a bound view would keep showing the old text and colour.
                NotifyPropertyChanged("ViewScore");
                NotifyPropertyChanged("ViewScoreColorBrush");
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string ViewScore
        {
            get
            {
                // Positive values get an explicit "+": 3 shows "+3", 0 shows "0", and -2 shows
                // "-2", with the minus sign coming from ToString.
                if (this.Score > 0)
                {
                    return "+" + this.Score;
                }
                else
                {
                    return this.Score.ToString();
                }
            }
        }

        public SolidColorBrush ViewScoreColorBrush
        {
            get
            {
                // Positive scores use the first colour, and zero or negative scores use the
                // second. A new brush is created on every read.
                if (this.Score > 0)
                {
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#19a675"));
                }
                else
                {
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FC4707"));
                }
            }
        }


        /// <summary>
        /// 是否添加状态true添加，false编辑
        /// </summary>
        public bool IsAddCommand { get; set; }
        /// <summary>
        /// 添加积分
        /// </summary>
        public ICommand AddCommand { get; set; }

        /// <summary>
        /// 编辑积分
        /// </summary>
        public ICommand EditorCommand { get; set; }

        /// <summary>
        ///删除积分
        /// </summary>
        public ICommand DeleteCommand { get; set; }
    }
}
