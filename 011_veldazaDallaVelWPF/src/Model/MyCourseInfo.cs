/*
 * Holds one course group row for WPF binding: a validated title, class, teacher, counts, dates,
 * status, cover image and course data, most of which raise a property change on every set. The
 * Title and ClassName setters keep the combined TitleClassName in step, and IsEnd rewrites Status,
 * so setting those properties changes others too. The object can be filled by copying any
 * ICubeCourseInfo through reflection. OpenCommand turns mouse releases into EventOpenCommand, at
 * once for status "99", otherwise only for a second release inside a 300 ms window counted in
 * _pressCount.
 */
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ViewModel;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

// ReSharper disable once CheckNamespace
namespace veldaza.DallaVel.WPF.Model
{
    public class MyCourseInfo : ErrorValidateModelBase, ICubeCourseInfo
    {
        public MyCourseInfo()
        {

        }

        /// <summary>
        /// Copies every public property of the source's runtime type into the property of the same
        /// name here, when one exists and has a setter; names with no match are skipped. The values
        /// go through the setters, so change notifications and derived values fire during the copy.
        /// Title and ClassName each rebuild TitleClassName from both fields, so it ends up right in
        /// either order. A copied IsEnd of 0 or 1 rewrites Status, and reflection returns
        /// properties in no fixed order, so the final Status can be either the copied one or the
        /// IsEnd text.
        /// </summary>
        public MyCourseInfo(ICubeCourseInfo cubeCourse)
        {
            var me = GetType();
            foreach (var itemP in cubeCourse.GetType().GetProperties())
            {
                var mep = me.GetProperty(itemP.Name);
                if (mep != null && mep.CanWrite)
                    mep.SetValue(this, itemP.GetValue(cubeCourse, null), null);
            }
        }

        /// <summary>
        /// Raised by OpenCommand with this course as sender; subscribers carry out the actual
        /// opening.
        /// </summary>
        public event EventHandler EventOpenCommand = null;

        public int Id { get; set; }

        private string _title = "";
        /// <summary>
        /// Validation attributes: the title is required and limited to 50 characters.
        /// </summary>
        [Required(ErrorMessage = "课群名称不能为空")]
        [StringLength(50, ErrorMessage = "课群名称最大长度50")]
        public string Title
        {
            get
            {
                // A null field is replaced by an empty string on read, so the getter never returns
                // null and ToString returns "" instead of null.
                if (_title == null)
                {
                    _title = "";
                }
                return _title;
            }
            set
            {
                _title = value;
                // Rebuilds the combined label as class name, a space, then title: ClassName "A1"
                // and Title "Math" give "A1 Math", and a null class name concatenates as empty,
                // giving " Math".
                TitleClassName = _className + " " + _title;
                this.RaisePropertyChanged("Title");
            }
        }

        private string _className;
        public string ClassName
        {
            get { return _className; }
            set
            {
                _className = value;
                // Same composition as in Title, but it uses the raw _title field, whose null value
                // also concatenates as empty.
                TitleClassName = _className + " " + _title;
                this.RaisePropertyChanged("ClassName");
            }
        }

        private string _titleClassName;
        public string TitleClassName
        {
            get { return _titleClassName; }
            set
            {
                _titleClassName = value;
                this.RaisePropertyChanged("TitleClassName");
            }
        }

        private string _teacherName;
        public string TeacherName
        {
            get { return _teacherName; }
            set
            {
                _teacherName = value;
                this.RaisePropertyChanged("TeacherName");
            }
        }

        private int _studentcount = 0;
        public int StudentCount
        {
            get { return _studentcount; }
            set
            {
                _studentcount = value;
                this.RaisePropertyChanged("StudentCount");
            }
        }

        private int _groupcount = 0;
        public int GroupCount
        {
            get { return _groupcount; }
            set
            {
                _groupcount = value;
                this.RaisePropertyChanged("GroupCount");
            }
        }

        public string CreateUserName { get; set; } = "某老师";

        private string _status;
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.NotifyPropertyChanged("Status");
            }
        }

        /// <summary>
        /// The start date defaults to the moment the object is created; EndDate below does the same
        /// but raises no change notification.
        /// </summary>
        private DateTime? _startdate = DateTime.Now;
        public DateTime? StartDate
        {
            get { return _startdate; }
            set
            {
                _startdate = value;
                this.RaisePropertyChanged("StartDate");
            }
        }

        public DateTime? EndDate { get; set; } = DateTime.Now;


        private string _uniqueCode;
        public string UniqueCode
        {
            get { return _uniqueCode; }
            set
            {
                _uniqueCode = value;
                this.RaisePropertyChanged("UniqueCode");
            }
        }

        private int _classTimeLength = 0;
        public int ClassTimeLength
        {
            get { return _classTimeLength; }
            set
            {
                _classTimeLength = value;
                this.RaisePropertyChanged("ClassTimeLength");
            }
        }




        private string _remark;
        public string Remark
        {
            get { return _remark; }
            set
            {
                _remark = value;
                this.RaisePropertyChanged("Remark");
            }
        }

        public CubeCourseGroupInputModel[] GroupModels { get; set; }

        public CubeWorkPageModel[] CubeWorkPageModels { get; set; }



        /// <summary>
        /// Returns Title, so a course shown as plain text displays its title and never null.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }


        public ICommand OpenCommand
        {
            get
            {
                // A new command instance is built on every read of this property, but the click
                // count lives in the instance field _pressCount, so counting carries across those
                // command instances.
                return new DelegateCommand<ExCommandParameter>(
                   prop =>
                   {
                       // A null parameter, as when the command is invoked without event data,
                       // opens the course at once.
                       if (prop == null)
                       {
                           EventOpenCommand?.Invoke(this, new EventArgs());
                       }
                       else
                       {
                           var param = prop.EventArgs as MouseButtonEventArgs;
                           //双击事件
                           if (param != null && param.ButtonState == MouseButtonState.Released)
                           {
                               // Status "99" opens on a single release, with no double-click
                               // check.
                               if (Status == "99")
                               {
                                   EventOpenCommand?.Invoke(this, new EventArgs());
                               }
                               else
                               {
                                   // Counts this release and schedules a reset to zero after 300
                                   // ms on a pool thread. For example, a release at 0 ms makes the
                                   // count 1 and nothing happens. A second release at 200 ms,
                                   // before the reset, makes it 2 and opens the course. A second
                                   // release at 400 ms finds the count already reset and starts
                                   // again at 1.
                                   _pressCount++;
                                   var ss = new Task(() =>
                                   {
                                       Thread.Sleep(300);
                                       _pressCount = 0;
                                   });
                                   ss.Start();
                                   // Counts above 2, reachable with three quick releases, match no
                                   // case and do nothing.
                                   switch (_pressCount)
                                   {
                                       case 1:
                                           break;

                                       case 2:
                                           EventOpenCommand?.Invoke(this, new EventArgs());
                                           break;
                                   }
                               }
                           }

                       }

                   }, prop => true);
            }
        }

        public ICommand ConfigCommand
        {
            get
            {
                return new DelegateCommand<ExCommandParameter>(
                    prop =>
                    {
                    }, prop => true);
            }
        }
        /// <summary>
        /// Marks the backing field NonSerialized, so the bitmap is left out if this object is
        /// serialized.
        /// </summary>
        [field: NonSerialized]
        private BitmapImage _imageBit;
        public BitmapImage ImageBit
        {
            get { return _imageBit; }
            set { _imageBit = value; this.RaisePropertyChanged("ImageBit"); }
        }

        private int _isEnd = 0;
        public int IsEnd
        {
            get { return _isEnd; }
            set
            {
                _isEnd = value;
                // IsEnd values 0 and 1 set Status to the in-progress and ended texts, and any
                // other value leaves Status as it was; the Status setter fires its own
                // notification before IsEnd's.
                if (value == 0)
                {
                    Status = "进行中";
                }
                else if (value == 1)
                {
                    Status = "已结束";
                }
                this.RaisePropertyChanged("IsEnd");
            }
        }

        private string _courseImg;
        public string CourseImg
        {
            get { return _courseImg; }
            set
            {
                _courseImg = value;
                // A null or empty image path shows the cover placeholder; a non-empty path leaves
                // IsCourseCoverVisibility as it is, and it starts out Collapsed.
                if (string.IsNullOrEmpty(value))
                {
                    IsCourseCoverVisibility = Visibility.Visible;
                }
                this.RaisePropertyChanged("CourseImg");
            }
        }

        private Visibility _isCourseCoverVisibility = Visibility.Collapsed;

        public Visibility IsCourseCoverVisibility
        {
            get { return _isCourseCoverVisibility; }
            set
            {
                _isCourseCoverVisibility = value;
                this.RaisePropertyChanged("IsCourseCoverVisibility");
            }
        }

        private string _courseExplain;

        public string CourseExplain
        {
            get { return _courseExplain; }
            set
            {
                _courseExplain = value;
                this.RaisePropertyChanged("CourseExplain");
            }
        }

        private IList<int> _selectUserId;

        public IList<int> SelectUserId
        {
            get { return _selectUserId; }
            set { _selectUserId = value; }
        }

        public int CoursePackageId { get; set; }

        public List<int> ProjectIds { get; set; }

        public bool IsView { get; set; }
        public bool IsJoin { get; set; }
        /// <summary>
        /// Course action commands are assigned by the code that builds the course list; this class
        /// only exposes them for binding.
        /// </summary>
        public ICommand EditorCourseCommand { get; set; }
        public ICommand EndCourseCommand { get; set; }
        public ICommand OpenCourseCommand { get; set; }
        public ICommand DeleteCourseCommand { get; set; }
        public ICommand CopyCourseCommand { get; set; }
        public ICommand ShareCourseCommand { get; set; }
        public ICommand DownLoadCourseCommand { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// Release counter shared by OpenCommand and its reset tasks; OpenCommand describes the 300
        /// ms window.
        /// </summary>
        private int _pressCount = 0;
    }
}
