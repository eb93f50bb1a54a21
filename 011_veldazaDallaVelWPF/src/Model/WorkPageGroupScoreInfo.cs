/*
 * Holds one work page score row ready for binding: id, title, score, completion, student number,
 * user, answer count and exercise id, most of which raise a change notification on set. Two lazily
 * created commands forward clicks to EventWorkPageResultCommand and
 * EventWorkPageGroupStudentCommand with the row as sender, so the subscribing code decides what to
 * show. Submission is kept twice, as the bool isSubmit and the display text Str_isSubmit, and the
 * two are set independently.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ViewModel;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model
{
    public class WorkPageGroupScoreInfo : ViewModelBase, IWorkPageGroupScoreInfo
    {

        /// <summary>
        /// Backing fields for the two commands, created on first read and reused afterwards.
        /// </summary>
        private RelayCommand _workPageResultCommand = null;
        private RelayCommand _workPageGroupStudentCommand = null;

        public WorkPageGroupScoreInfo(IWorkPageGroupScoreInfo info)
        {


        }

        /// <summary>
        /// Object supplied by the caller and carried with the row; nothing in this class reads it.
        /// </summary>
        public object Tag { get; set; }
        private int _id;
       
       
        /// <summary>
        /// Setting this flag does not update Str_isSubmit; callers set the display text separately.
        /// </summary>
        public bool isSubmit
        {
            get { return _isSubmit; }
            set 
            {
                     _isSubmit = value;

            }
        }
        /// <summary>
        /// 是否提交
        /// </summary>
        public string Str_isSubmit
        {
            get { return str_isSubmit; }
            set
            {
                str_isSubmit = value;
                this.NotifyPropertyChanged("Str_isSubmit");
            }
        }
     
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                this.RaisePropertyChanged("Title");
            }
        }

        private decimal _score;
        public decimal Score
        {
            get { return _score; }
            set
            {
                _score = value;
                this.RaisePropertyChanged("Score");
            }
        }

        public ICommand WorkPageResultCommand
        {
            get
            {
                // Null-coalescing creates the command only once; the command parameter is ignored,
                // and the event fires with this row as sender.
                return _workPageResultCommand ?? (_workPageResultCommand = new RelayCommand((param) => this.WorkpageResultCommand()));
            }
        }

        public ICommand WorkPageGroupStudentCommand
        {
            get
            {
                return _workPageGroupStudentCommand ?? (_workPageGroupStudentCommand = new RelayCommand((param) => this.OnWorkPageGroupStudentCommand()));
            }
        }

        public event EventHandler EventWorkPageResultCommand = null;
        /// <summary>
        /// When no handler is attached, nothing is raised.
        /// </summary>
        private void WorkpageResultCommand()
        {
            EventWorkPageResultCommand?.Invoke(this, new EventArgs());
        }
        public event EventHandler EventWorkPageGroupStudentCommand = null;
        private void OnWorkPageGroupStudentCommand()
        {
            EventWorkPageGroupStudentCommand?.Invoke(this, new EventArgs());
        }


        private bool _isFinish;
        public bool IsFinish
        {
            get { return _isFinish; }
            set
            {
                _isFinish = value;
                this.RaisePropertyChanged("IsFinish");
            }
        }

        private string _studentNumber;
        public string StudentNumber
        {
            get { return _studentNumber; }
            set
            {
                _studentNumber = value;
                this.RaisePropertyChanged("StudentNumber");
            }
        }


        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                this.RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// A null value is stored and notified like any other value.
        /// </summary>
        private int? _userId;
        public int? UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                this.RaisePropertyChanged("UserId");
            }
        }

        private int? _answerTimes;
        public int? AnswerTimes
        {
            get { return _answerTimes; }
            set
            {
                _answerTimes = value;
                this.RaisePropertyChanged("AnswerTimes");
            }
        }

        private int? _cubeExerciseId;
        public int? CubeExerciseId
        {
            get { return _cubeExerciseId; }
            set
            {
                _cubeExerciseId = value;
                this.RaisePropertyChanged("CubeExerciseId");
            }
        }

        private string str_isSubmit;

        private bool _isSubmit;
    }
}
