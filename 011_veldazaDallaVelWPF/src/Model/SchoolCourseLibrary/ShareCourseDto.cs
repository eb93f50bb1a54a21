/*
 * Models for the shared course-group screens: ShareCourseMajor groups ShareCourseDto items under a
 * major name. Each item carries display data, a cover bitmap and commands supplied by its owner.
 * ShareCourseDto turns two mouse-button releases within a 300 ms window into a call to its
 * OpenCommand. ShareCourseInput holds the editable fields of a course group and switches the
 * placeholder cover on whenever its image address is set empty.
 */
using veldaza.DallaVel.WPF.Control;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.Model.SchoolCourseLibrary
{
    using veldaza.DallaVel.WPF.Command;
    using ssk.Model;
    using ssk.Utility;
    using System.Windows.Controls;
    using veldaza.DallaVel.WPF.ViewModel;
    using System.Web;

    public class ShareCourseMajor
    {
        /// <summary>
        /// 专业名称
        /// </summary>
        public string Major { get; set; }
        /// <summary>
        /// 分享课群集合
        /// </summary>
        public ObservableCollection<ShareCourseDto> SchoolCourseLibraryList { get; set; }
    }

    /// <summary>
    /// 分享课群专业课群的分类对象
    /// </summary>
    public class ShareCourseDto : abstractBaseInfo
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 课群名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 课群图片
        /// </summary>
        public string CourseImg { get; set; }

        /// <summary>
        /// 课群简介
        /// </summary>
        public string CourseExplain { get; set; }

        /// <summary>
        /// 班级名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 专业名称
        /// </summary>
        public string Major { get; set; }

        /// <summary>
        /// 教师Id
        /// </summary>
        public int ShareUserId { get; set; }
        /// <summary>
        /// 分享教师姓名
        /// </summary>
        public string ShareUserName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// 课程图片
        /// </summary>
        public Visibility IsCourseCoverVisibility
        {
            get
            {
                // Computed on each read: Visible when CourseImg is null or empty, otherwise
                // Collapsed. CourseImg raises no change notification, so a binding to this value
                // is not refreshed when CourseImg changes.
                if (string.IsNullOrEmpty(CourseImg))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        private System.Windows.Media.Imaging.BitmapImage _imageBit;
        public System.Windows.Media.Imaging.BitmapImage ImageBit
        {
            get { return _imageBit; }
            set
            {
                _imageBit = value;
                NotifyPropertyChanged("ImageBit");
            }
        }

        /// <summary>
        /// Counts button releases inside the current 300 ms window; a background task sets it back
        /// to 0.
        /// </summary>
        private int _pressCount = 0;//双击的时候点击次数

        private RelayCommand _doubleClickCommand = null;
        /// <summary>
        /// 课程双击
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get
            {
                if (_doubleClickCommand == null)
                {
                    _doubleClickCommand = new RelayCommand((param) =>
                    {
                        // The parameter must be an ExCommandParameter, or the EventArgs access
                        // throws. Events that are not mouse-button events do nothing.
                        var other = param as ExCommandParameter;
                        var mouseArg = other.EventArgs as System.Windows.Input.MouseButtonEventArgs;
                        if (mouseArg != null)
                        {
                            var vv = mouseArg.ButtonState;
                            // Only releases are counted, so one full click adds exactly one.
                            if (vv != System.Windows.Input.MouseButtonState.Released)
                                return;
                            _pressCount++;
                            // Every release starts its own 300 ms timer on the thread pool, and
                            // each timer resets the count when it ends, even if later releases
                            // came meanwhile. Example: releases at 0 ms and 200 ms give 1 then 2
                            // and open the course; releases at 0 ms and 400 ms give 1, a reset at
                            // 300 ms, then 1 again, so nothing opens.
                            Task task = new Task(() =>
                            {
                                Thread.Sleep(300);
                                this._pressCount = 0;
                            });
                            task.Start();
                            // Only an exact count of 2 opens, so a third quick release makes it 3
                            // and does not open again. OpenCommand must be assigned before the
                            // first double click.
                            if (_pressCount == 2)
                            {
                                OpenCommand.Execute(this);
                            }
                        }
                    });
                }
                return _doubleClickCommand;
            }
        }

        /// <summary>
        /// 最近学习
        /// </summary>
        public ICommand OpenCommand { get; set; }

        /// <summary>
        /// 执行教学
        /// </summary>
        public ICommand BuildCourseCommand { get; set; }

        /// <summary>
        /// 删除课程
        /// </summary>
        public ICommand DeleteCourseCommand { get; set; }
    }


    public class ShareCourseInput : ErrorValidateModelBase
    {
        /// <summary>
        /// 课群Id--主键
        /// </summary>
        public int CourseId { get; set; }

        /// <summary>
        /// 课群名称
        /// </summary>
        private string _title;
        /// <summary>
        /// Required and StringLength(50) declare the title rules and their messages; whether and
        /// when they are checked depends on ErrorValidateModelBase.
        /// </summary>
        [Required(ErrorMessage = "课群名称不能为空")]
        [StringLength(50, ErrorMessage = "课群名称最大长度50")]
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// 课群简介
        /// </summary>
        private string _courseExplain;
        public string CourseExplain
        {
            get { return _courseExplain; }
            set
            {
                _courseExplain = value;
                RaisePropertyChanged("CourseExplain");
            }
        }

        /// <summary>
        /// 课群封面url
        /// </summary>
        private string _courseImg;
        public string CourseImg
        {
            get { return _courseImg; }
            set
            {
                _courseImg = value;
                // An empty or null address switches the placeholder cover on. A non-empty one
                // leaves IsCourseCoverVisibility as it was, so setting "" and then "x.png" keeps
                // it Visible until something sets it to Collapsed.
                if (string.IsNullOrEmpty(value))
                {
                    IsCourseCoverVisibility = Visibility.Visible;
                }
                RaisePropertyChanged("CourseImg");
            }
        }

        /// <summary>
        /// 图片
        /// </summary>
        [NonSerialized]
        private System.Windows.Media.Imaging.BitmapImage _imageBit;
        /// <summary>
        /// The backing field is marked NonSerialized, so the bitmap is left out when this object
        /// goes through binary serialization.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ImageBit
        {
            get { return _imageBit; }
            set
            {
                _imageBit = value;
                RaisePropertyChanged("ImageBit");
            }
        }

        /// <summary>
        /// Starts Collapsed, so a new form shows no placeholder until CourseImg is set empty or
        /// this property is set directly.
        /// </summary>
        private Visibility _isCourseCoverVisibility = Visibility.Collapsed;
        /// <summary>
        /// 课程图片
        /// </summary>
        public Visibility IsCourseCoverVisibility
        {
            get
            {
                return _isCourseCoverVisibility;
            }
            set
            {
                _isCourseCoverVisibility = value;
                RaisePropertyChanged("IsCourseCoverVisibility");
            }
        }
    }
}
