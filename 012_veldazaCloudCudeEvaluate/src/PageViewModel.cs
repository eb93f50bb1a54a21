/*
 * Holds one evaluation page for data binding: its name, score, item collection, mission text,
 * target and description, plus time limit, redo, answer-viewing time and task type settings.
 * Setters that call NotifyPropertyChanged refresh bound views, and the EName setter also raises
 * the shared Globals.IsChange flag.
 */
using System;
using System.Collections.ObjectModel;
using ssk.Model;

namespace veldaza.CloudCude.Evaluate
{
    [Serializable]
    public class PageViewModel : abstractBaseInfo
    {
        public PageViewModel()
        {
        }

        public PageViewModel(object o)
        {
        }

        #region test

        private string _eName;

        #endregion test

        public string EName
        {
            get { return _eName; }
            set
            {
                // Any assignment marks global state as changed before the value is stored, even
                // when the name is the same.
                Globals.IsChange = true;
                _eName = value;
                NotifyPropertyChanged("EName");
            }
        }

        private float _Score;

        public float Score
        {
            get { return _Score; }
            set
            {
                _Score = value;
                NotifyPropertyChanged("Score");
            }
        }

        /// <summary>
        /// The collection starts empty, so Items is not null before anything is assigned. Adding or
        /// removing items raises the collection's own change events, while replacing the whole
        /// collection goes through the setter's notification.
        /// </summary>
        private ObservableCollection<IItem> _Items = new ObservableCollection<IItem>();

        public ObservableCollection<IItem> Items
        {
            get { return _Items; }
            set
            {
                _Items = value;
                NotifyPropertyChanged("Items");
            }
        }

        private string _Mission;

        //测评内容

        public string Mission
        {
            get { return _Mission; }
            set
            {
                _Mission = value;
                NotifyPropertyChanged("Mission");
            }
        }

        private string _Taget;

        //标靶

        public string Taget
        {
            get { return _Taget; }
            set
            {
                _Taget = value;
                NotifyPropertyChanged("Taget");
            }
        }

        private string _MissionDesc;

        //	说明

        public string MissionDesc
        {
            get { return _MissionDesc; }
            set
            {
                _MissionDesc = value;
                NotifyPropertyChanged("MissionDesc");
            }
        }

        private int _TimeLimit;

        //试题限时

        public int TimeLimit
        {
            get { return _TimeLimit; }
            // TimeLimit and the three settings below raise no property change notification, so a
            // view bound to them does not refresh when they are assigned after binding.
            set
            {
                _TimeLimit = value;
            }
        }

        private bool _IsRedoAllowed;

        //是否允许重做

        public bool IsRedoAllowed
        {
            get { return _IsRedoAllowed; }
            set
            {
                _IsRedoAllowed = value;
            }
        }

        private int _TimetoViewAnswer;

        //参考答案查阅时间

        public int TimetoViewAnswer
        {
            get { return _TimetoViewAnswer; }
            set
            {
                _TimetoViewAnswer = value;
            }
        }

        private int _TaskType;

        /// <summary>
        /// 测评类型  1：主管 2：数据员 3 考核
        /// </summary>
        public int TaskType
        {
            get { return _TaskType; }
            set
            {
                _TaskType = value;
            }
        }
    }
}
