/*
 * Lazily created singleton view model behind a dialog for choosing course packages that are
 * grouped under majors in a tree. Creating the instance starts an asynchronous "GetCubeMajor"
 * query for the logged-in user's enterprise, and its result is handed to the UI dispatcher.
 * SetChoiceCoursePackage records the caller's current course and selection, then expands and
 * selects the matching tree node. SureChoiceCommand gathers the checked items from
 * SelectCourseProList, reports them through ChoiceCourseMajorDelagate and closes the dialog
 * window. The download helpers map a URL to a file in the app cache, then either use the cached
 * file or queue a download.
 */
using ChromeWebBrower;
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.Communication;
using veldaza.Transmission;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;
namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project
{
    public class ChoiceCoursePackageViewModel : ViewModelBase
    {
        private static ChoiceCoursePackageViewModel _instance = null;
        /// <summary>
        /// Callback signature used to report the result: the current course, the checked list, and
        /// the IsView flag.
        /// </summary>
        public delegate void ChoiceCoursePackageDelagate(MajorCoursePackageModel currentCoursePackage, List<MajorCoursePackageModel> selectedCoursePackagePro,bool isView);
        public ChoiceCoursePackageDelagate ChoiceCourseMajorDelagate;
        /// <summary>
        /// Defaults to true and is passed unchanged as the last argument of the delegate call in
        /// SureChoiceCommand.
        /// </summary>
        private bool _isView = true;
        public bool IsView
        {
            get { return _isView; }
            set { _isView = value; NotifyPropertyChanged("IsView"); }
        }
        /// <summary>
        /// Used only for its Dispatcher, which belongs to the thread that constructed this
        /// instance, so the query callback can get back onto that thread.
        /// </summary>
        FrameworkElement element = new FrameworkElement();

        private ChoiceCoursePackageViewModel()
        {
            // Runs once per instance, so the query is issued when Instance first builds the
            // object, or again after the setter clears it to null.
            GetMajor();
        }

        public static ChoiceCoursePackageViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ChoiceCoursePackageViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        private ObservableCollection<MajorCoursePackageModel> _majorCoursePackageModelTreeList = new ObservableCollection<MajorCoursePackageModel>();
        public ObservableCollection<MajorCoursePackageModel> MajorCoursePackageModelTreeList
        {
            get { return _majorCoursePackageModelTreeList; }
            set { _majorCoursePackageModelTreeList = value; }
        }

        private ObservableCollection<MajorCoursePackageModel> _selectCourseProList = new ObservableCollection<MajorCoursePackageModel>();
        public ObservableCollection<MajorCoursePackageModel> SelectCourseProList
        {
            get { return _selectCourseProList; }
            set { _selectCourseProList = value; }
        }

        private MajorCoursePackageModel _currentCourse;
        public MajorCoursePackageModel CurrentCourse
        {
            get { return _currentCourse; }
            set { _currentCourse = value; }
        }

        /// <summary>
        /// The parameters shadow the field names, so the assignments go through the properties.
        /// </summary>
        public void SetChoiceCoursePackage(MajorCoursePackageModel _currentCourse, List<MajorCoursePackageModel> _selectProList)
        {
            CurrentCourse = _currentCourse;
            SelectProList = _selectProList;
            // With no current course, the first group is opened and its first child selected; an
            // empty tree leaves nothing selected.
            if (CurrentCourse == null)
            {
                if (MajorCoursePackageModelTreeList.Any())
                {
                    MajorCoursePackageModelTreeList[0].IsExpanded = true;
                    if (MajorCoursePackageModelTreeList[0].MajorCoursePackageList.Any())
                    {
                        MajorCoursePackageModelTreeList[0].MajorCoursePackageList[0].IsSelected = true;
                    }
                }
            }
            else
            {
                // Finds the group whose children contain the course by ==, so the course passed in
                // must match an item already in the tree by that operator.
                var _blockType = MajorCoursePackageModelTreeList.FirstOrDefault(o => o.MajorCoursePackageList.Any(p => p == CurrentCourse));
                // If no group holds the course, it returns without expanding or selecting
                // anything.
                if (_blockType == null) return;
                _blockType.IsExpanded = true;
                // Because _blockType was chosen for containing a child equal to this course, this
                // lookup finds that same child.
                var _course = _blockType.MajorCoursePackageList.FirstOrDefault(c => c == _currentCourse);
                _course.IsSelected = true;
            }
        }

        private Visibility _dialogMaskVisibility = Visibility.Collapsed;
        public Visibility DialogMaskVisibility
        {
            get { return _dialogMaskVisibility; }
            set { _dialogMaskVisibility = value; NotifyPropertyChanged("DialogMaskVisibility"); }
        }

        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
        }

        private void GetMajor()
        {
            // Sends a single argument, the enterprise id as a string, and the lambda runs when the
            // asynchronous read completes.
            TerminalPool.AsyncRead<IEnumerable<VECCubeMajorModel>>(TerminalPool.CommandList["GetCubeMajor"].SetValue(new string[] { Globals.LoginUserInfo.EnterpriseId.ToString() }), (iar) =>
            {
                try
                {
                    // Standard delegate async pattern: the AsyncResult exposes the delegate that
                    // was started, and EndInvoke returns its result or rethrows the failure it
                    // hit.
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<IEnumerable<VECCubeMajorModel>> handler = (TerminalPool.OnRead<IEnumerable<VECCubeMajorModel>>)result.AsyncDelegate;
                    var list = handler.EndInvoke(iar);
                    // Invoke blocks the callback thread until the fill has run on the dispatcher
                    // thread that owns the bound collections.
                    element.Dispatcher.Invoke(new Action(() =>
                    {
                        FillMajorCoursePackage(list);
                    }));
                }
                catch (Exception ex)
                {
                    // A failed query or fill is only logged, so the tree keeps whatever it held
                    // before.
                    var logger = LogManager.GetLogger("Error");
                    logger.Error(ex.Message, ex);
                }
            });
        }

        private void FillMajorCoursePackage(IEnumerable<VECCubeMajorModel> list)
        {
            try
            {
            }
            catch (Exception ex)
            {
                var logger = LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
            }
        }
        private List<MajorCoursePackageModel> SelectProList { get; set; }

        #region 命令
        #region 单选课程改变指令
        private RelayCommand _selectedItemChangedCommand = null;
        public ICommand SelectedItemChangedCommand
        {
            get
            {
                if (_selectedItemChangedCommand == null)
                {
                    _selectedItemChangedCommand = new RelayCommand(param =>
                        {
                            try
                            {
                            }
                            catch (Exception ex)
                            {
                                var logger = LogManager.GetLogger("Error");
                                logger.Error(ex.Message, ex);
                            }
                        });
                }
                return _selectedItemChangedCommand;
            }
        }
        #endregion
        #region 确定选择课程模式指令
        private RelayCommand _sureChoiceCommand = null;
        public ICommand SureChoiceCommand
        {
            get
            {
                if (_sureChoiceCommand == null)
                {
                    _sureChoiceCommand = new RelayCommand(param =>
                    {
                        // A null parameter leaves the dialog open and raises no callback.
                        if (param == null) return;
                        Window win = param as Window;
                        // Replaces whatever SetChoiceCoursePackage stored with the items of
                        // SelectCourseProList whose IsSelected is true.
                        SelectProList = SelectCourseProList.Where(i => i.IsSelected).ToList();
                        ChoiceCourseMajorDelagate(CurrentCourse, SelectProList,IsView);
                        // A parameter that is not a Window still raises the callback, but then
                        // nothing is closed.
                        win?.Close();
                    });
                }
                return _sureChoiceCommand;
            }
        }
        #endregion


        private bool _isSelectedAll = false;
        public bool IsSelectedAll
        {
            get { return _isSelectedAll; }
            set { _isSelectedAll = value; NotifyPropertyChanged("IsSelectedAll"); }
        }
        private RelayCommand _openExpandelCommand = null;
        public ICommand OpenExpandelCommand
        {
            get
            {
                if (_openExpandelCommand == null)
                {
                    _openExpandelCommand = new RelayCommand(param =>
                    {
                        var _hostContro = param as ExCommandParameter;
                        var _treeModel = _hostContro.Parameter as MajorCoursePackageModel;
                        // Flips the expanded state of the tree node passed as the command's inner
                        // Parameter, so each click opens or closes it.
                        _treeModel.IsExpanded = !_treeModel.IsExpanded;
                    });
                }
                return _openExpandelCommand;
            }
        }



        #endregion


        #region 获取文件在线下载文件

        private void DownLoadTaskFile(string url)
        {
            try
            {
                string fileName = GetUriFileName(url);
                if (string.IsNullOrEmpty(fileName))
                    return;
                // The file is stored flat in the app cache folder under its URL name, so two URLs
                // with the same last segment share one cached file.
                fileName = Globals.appCachePath + "\\" + fileName;
                // An existing cached file is used directly and no download is queued.
                if (File.Exists(fileName))
                {
                    BuildTask(fileName);
                    return;
                }
                TransMissionInfo _transMission = new TransMissionInfo();
                _transMission.Id = 0;
                _transMission.IsPublic = false;
                _transMission.Name = "test";
                _transMission.Url = url;
                _transMission.LocalPath = fileName;
                // The download targets the cache path built above, so a later call for the same
                // URL finds the file.
                DownloadPool.Add(new DownloadModel<object>(_transMission, 0));
            }
            catch (Exception ex)
            {
                var logger = LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
            }
        }

        private void BuildTask(string fileName)
        {
        }

        private string GetUriFileName(string path)
        {
            try
            {
                // With no "/" in the path, LastIndexOf gives -1, so the whole string is returned;
                // a null path throws and ends in the "" below.
                return path.Substring(path.LastIndexOf("/") + 1);
            }
            catch (Exception ex)
            {
                var logger = LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
            }
            return "";
        }
        #endregion
    }
}
