/*
 * Backs a three-tab picker for importing course content. Tab 0 browses majors and the cloud
 * courses under them, tab 1 the enterprise's courses and tab 2 the user's own courses, and each
 * tab lists the projects of the chosen course. Construction starts two background loads for the
 * first two tabs, copies the third tab from PageMyCourseViewModel, and picks the opening tab from
 * the user's authorized client codes. Choosing a course records it as the current choice, clears
 * that tab's project list and fetches its projects asynchronously. Replies reach the list through
 * the dispatcher, and only while that course is still the current choice. SureChoiceCommand packs
 * the active tab's course and checked projects into CurrentImportCourseContent and hides the
 * window.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CloudCoursePackage;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse;
using veldaza.Communication;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse
{
    /// <summary>
    /// View model reached mostly through the static Instance. Each tab keeps a course list, a
    /// project list and a private field naming the course whose projects are expected.
    /// </summary>
    public class ImportCourseContentViewModel : BaseViewModel
    {
        /// <summary>
        /// 当前实例
        /// </summary>
        public static ImportCourseContentViewModel _instance = null;

        /// <summary>
        /// Loading starts before the tab is chosen, and the two remote loads finish later on worker
        /// threads. The first matching code wins: "00011" opens tab 0, otherwise "00014" opens tab
        /// 1, and any other set of codes opens tab 2.
        /// </summary>
        public ImportCourseContentViewModel()
        {
            IntializeData();
            if (Globals.LoginUserInfo.EnterpriseAuthClients.Contains("00011"))
                TabSelectedIndex = 0;
            else if (Globals.LoginUserInfo.EnterpriseAuthClients.Contains("00014"))
                TabSelectedIndex = 1;
            else
                TabSelectedIndex = 2;
        }

        //从库
        private MajorCoursePackageModel selectCloudCoursePackage { get; set; }
        /// <summary>
        /// Course whose projects SchoolProjectPackageList should show. Reply callbacks compare
        /// against it by reference, so a slower reply for an earlier pick is discarded.
        /// </summary>
        private CoursePackageModel selectSchoolCoursePackage;
        /// <summary>
        /// Same role as selectSchoolCoursePackage, for MyCourseProjectPackageList.
        /// </summary>
        private CoursePackageModel selectMyCoursePackage;
        /// <summary>
        /// Creates the shared instance on first read. Each construction reloads every list, so
        /// assigning null makes the next read build a new instance with freshly loaded data.
        /// </summary>
        public static ImportCourseContentViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ImportCourseContentViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        private int _tabSelectedIndex;
        /// <summary>
        /// Also drives SureChoiceCommand, which casts the value to CourseContentEnum and uses it to
        /// choose which lists to read. The order must therefore stay 0 cloud, 1 school, 2 my
        /// courses.
        /// </summary>
        public int TabSelectedIndex
        {
            get { return _tabSelectedIndex; }
            set { _tabSelectedIndex = value; RaisePropertyChanged("TabSelectedIndex"); }
        }

        /// <summary>
        /// Null until the first confirmation. Each SureChoiceCommand run replaces it with a new
        /// object.
        /// </summary>
        public ImportCourseContentModel CurrentImportCourseContent { get; set; }

        private ObservableCollection<MajorCoursePackageModel> _majorCoursePackageList = new ObservableCollection<MajorCoursePackageModel>();
        /// <summary>
        /// Tree roots, one node per major. Each node holds that major's courses in its own nested
        /// MajorCoursePackageList.
        /// </summary>
        public ObservableCollection<MajorCoursePackageModel> MajorCoursePackageList
        {
            get { return _majorCoursePackageList; }
            set { _majorCoursePackageList = value; }
        }

        private ObservableCollection<MajorCoursePackageModel> _cloudProjectPackageList = new ObservableCollection<MajorCoursePackageModel>();
        /// <summary>
        /// Projects of the cloud course last chosen in the tree.
        /// </summary>
        public ObservableCollection<MajorCoursePackageModel> CloudProjectPackageList
        {
            get { return _cloudProjectPackageList; }
            set { _cloudProjectPackageList = value; }
        }

        private ObservableCollection<CoursePackageModel> _schoolCoursePackageList = new ObservableCollection<CoursePackageModel>();
        public ObservableCollection<CoursePackageModel> SchoolCoursePackageList
        {
            get { return _schoolCoursePackageList; }
            set { _schoolCoursePackageList = value; }
        }

        /// <summary>
        /// Projects of the course recorded in selectSchoolCoursePackage.
        /// </summary>
        private ObservableCollection<CoursesProDirectoryModel> _schoolProjectPackageList = new ObservableCollection<CoursesProDirectoryModel>();
        public ObservableCollection<CoursesProDirectoryModel> SchoolProjectPackageList
        {
            get { return _schoolProjectPackageList; }
            set { _schoolProjectPackageList = value; }
        }

        private ObservableCollection<CoursePackageModel> _myCoursePackageList = new ObservableCollection<CoursePackageModel>();
        public ObservableCollection<CoursePackageModel> MyCoursePackageList
        {
            get { return _myCoursePackageList; }
            set { _myCoursePackageList = value; }
        }

        /// <summary>
        /// Projects of the course recorded in selectMyCoursePackage.
        /// </summary>
        private ObservableCollection<CoursesProDirectoryModel> _myCourseProjectPackageList = new ObservableCollection<CoursesProDirectoryModel>();
        public ObservableCollection<CoursesProDirectoryModel> MyCourseProjectPackageList
        {
            get { return _myCourseProjectPackageList; }
            set { _myCourseProjectPackageList = value; }
        }

        /// <summary>
        /// Fills all three course lists. The first two come from the server on background tasks
        /// that finish in any order after this returns. The third is copied at once, and its first
        /// course's projects are requested right away.
        /// </summary>
        private void IntializeData()
        {
            // Cleared on the calling thread before the worker starts adding to the list.
            MajorCoursePackageList.Clear();
            Task.Factory.StartNew(() =>
            {
                // A null result leaves the tree empty and selects nothing.
                var st = GetDataList<List<GetSchoolAuthCoursesOutput>>("GetSchoolAuthCourses", new string[] { "true" });
                if (st != null)
                {
                    foreach (var item in st)
                    {
                        // Only Name is set on the major node. Its courses become children that
                        // carry the Id and Name.
                        MajorCoursePackageModel majorModel = new MajorCoursePackageModel { Name = item.Major };
                        if (item.SchoolAuthCourses != null)
                        {
                            foreach (var it in item.SchoolAuthCourses)
                            {
                                majorModel.MajorCoursePackageList.Add(new MajorCoursePackageModel() { Id = it.Id, Name = it.Name });
                            }
                        }
                        // A WPF-bound ObservableCollection has to be changed on the UI thread, so
                        // each major is added through Dispatcher.Invoke. Invoke blocks this worker
                        // until the add is done, so the list is complete when the loop ends.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            MajorCoursePackageList.Add(majorModel);
                        }));
                    }
                    // Opens the first major and flags its first course once all majors are added.
                    // This method does not set selectCloudCoursePackage; only the tree's selection
                    // command does.
                    if (MajorCoursePackageList.Any())
                    {
                        MajorCoursePackageList[0].IsExpanded = true;
                        if (MajorCoursePackageList[0].MajorCoursePackageList.Any())
                        {
                            MajorCoursePackageList[0].MajorCoursePackageList[0].IsSelected = true;
                        }
                    }
                }
            });

            SchoolCoursePackageList.Clear();
            Task.Factory.StartNew(() =>
            {
                // The enterprise id and a flag are both passed as strings.
                var st = GetDataList<List<CoursePackageModel>>("GetCoursesForImport", new string[] { Globals.LoginUserInfo.EnterpriseId.ToString(), "true" });
                if (st != null)
                {
                    foreach (var item in st)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            SchoolCoursePackageList.Add(item);
                        }));
                    }
                    // Flags the first course and calls SchoolCourseSelectedItem directly, so its
                    // projects load without a click. That method routes its own list changes
                    // through the dispatcher, so it can be called from this worker.
                    if (SchoolCoursePackageList.Any())
                    {
                        SchoolCoursePackageList[0].IsSelected = true;
                        SchoolCourseSelectedItem(SchoolCoursePackageList[0]);
                    }
                }
            });

            MyCoursePackageList.Clear();
            // Copied synchronously from the already loaded my-course page, keeping only Id and
            // Title. If that page's list is empty, this tab stays empty and no project request is
            // made.
            foreach (var item in PageMyCourseViewModel.Instance.MyCourseList)
            {
                MyCoursePackageList.Add(new CoursePackageModel() { Id = item.Id, Title = item.Title });
            }
            if (MyCoursePackageList.Any())
            {
                MyCoursePackageList[0].IsSelected = true;
                MyCourseSelectedItem(MyCoursePackageList[0]);
            }
        }

        private RelayCommand _selectedItemChangedCommand = null;
        /// <summary>
        /// Tree selection handler for the cloud tab. It records the chosen course, clears the
        /// project list, shows the wait indicator, and starts an asynchronous read whose callback
        /// fills CloudProjectPackageList.
        /// </summary>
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
                            // Uses a hard cast rather than as. A parameter of another type throws
                            // InvalidCastException, which the outer catch logs.
                            var _parameter = (Command.ExCommandParameter)param;
                            if (_parameter == null || _parameter.Parameter == null) return;
                            var selectedItem = _parameter.Parameter as MajorCoursePackageModel;
                            if (selectedItem != null)
                            {
                                // An Id of 0 returns early and keeps the previous course and
                                // project list. The major nodes built in IntializeData have no Id
                                // assigned.
                                if (selectedItem.Id == 0)
                                {
                                    return;
                                }
                                // Recorded before the request so the callback can tell whether it
                                // still belongs to the current choice. Example: pick course A,
                                // then B; when A's reply arrives, selectCloudCoursePackage is B,
                                // so A's projects are not added.
                                selectCloudCoursePackage = selectedItem;
                                CloudProjectPackageList.Clear();
                                IsWaitVisibility = Visibility.Visible;
                                // Passes the course Id and two fixed values. The callback changes
                                // lists only through Dispatcher.Invoke.
                                TerminalPool.AsyncRead<IEnumerable<MajorCoursePackageModel>>(TerminalPool.CommandList["GetCubeSchoolResource"].SetValue(new string[] { selectedItem.Id.ToString(), "0", "false" }),
                                     new AsyncCallback(iar =>
                                     {
                                         try
                                         {
                                         AsyncResult result = (AsyncResult)iar;
                                         // Recovers the delegate that started the read. EndInvoke
                                         // then returns its result or rethrows its exception into
                                         // the catch below.
                                         TerminalPool.OnRead<IEnumerable<MajorCoursePackageModel>> read = (TerminalPool.OnRead<IEnumerable<MajorCoursePackageModel>>)result.AsyncDelegate;
                                         IEnumerable<MajorCoursePackageModel> en = read.EndInvoke(iar);
                                         // Hidden before the null check, so the indicator also
                                         // clears when nothing comes back.
                                         IsWaitVisibility = Visibility.Collapsed;
                                         if (en == null)
                                         {
                                             return;
                                         }

                                         // Clears again right before filling, under the same
                                         // guard. This way two replies for the same course object
                                         // that arrive one after another do not stack their items.
                                         Application.Current.Dispatcher.Invoke(new Action(() =>
                                         {
                                             if (selectCloudCoursePackage == selectedItem)
                                                 CloudProjectPackageList.Clear();
                                         }));

                                         foreach (var item in en)
                                         {
                                             // Every fetched project starts checked, so confirming
                                             // without changes imports all of them.
                                             item.IsSelected = true;
                                             // The guard is checked for each item. If the choice
                                             // changes partway through the loop, the remaining
                                             // items are dropped.
                                             Application.Current.Dispatcher.Invoke(new Action(() =>
                                             {
                                                 if (selectCloudCoursePackage == selectedItem)
                                                     CloudProjectPackageList.Add(item);
                                             }));
                                         }
                                         }
                                         catch (Exception ex)
                                         {
                                             // The catch also clears the wait indicator, so an
                                             // EndInvoke failure does not leave it showing.
                                             IsWaitVisibility = Visibility.Collapsed;
                                             var logError = log4net.LogManager.GetLogger("Error");
                                             logError.Error(ex.Message, ex);
                                         }
                                     }));
                            }

                        }
                        catch (Exception ex)
                        {
                            var logError = log4net.LogManager.GetLogger("Error");
                            logError.Error(ex.Message, ex);
                        }
                    });
                }
                return _selectedItemChangedCommand;
            }
        }

        private RelayCommand _schoolCourseSelectedItemChangedCommand = null;
        /// <summary>
        /// Unwraps the view's event parameter and passes the chosen course to
        /// SchoolCourseSelectedItem. A null parameter or one that is not a CoursePackageModel does
        /// nothing.
        /// </summary>
        public ICommand SchoolCourseSelectedItemChangedCommand
        {
            get
            {
                if (_schoolCourseSelectedItemChangedCommand == null)
                {
                    _schoolCourseSelectedItemChangedCommand = new RelayCommand(param =>
                    {
                        try
                        {
                            var _parameter = (Command.ExCommandParameter)param;
                            if (_parameter == null || _parameter.Parameter == null) return;
                            var selectedItem = _parameter.Parameter as CoursePackageModel;
                            if (selectedItem != null)
                            {
                                SchoolCourseSelectedItem(selectedItem);
                            }

                        }
                        catch (Exception ex)
                        {
                            var logError = log4net.LogManager.GetLogger("Error");
                            logError.Error(ex.Message, ex);
                        }
                    });
                }
                return _schoolCourseSelectedItemChangedCommand;
            }
        }

        /// <summary>
        /// Loads one school course's projects into SchoolProjectPackageList. It is called from the
        /// UI thread by the command and from the loading worker in IntializeData, so the recording
        /// and clearing go through Dispatcher.Invoke, which finishes before the request is sent.
        /// </summary>
        private void SchoolCourseSelectedItem(CoursePackageModel model)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                selectSchoolCoursePackage = model;
                SchoolProjectPackageList.Clear();
            }));

            IsWaitVisibility = Visibility.Visible;
            // GetCourseProjects takes only the course Id.
            TerminalPool.AsyncRead<IEnumerable<CoursesProDirectoryModel>>(TerminalPool.CommandList["GetCourseProjects"].SetValue(new string[] { model.Id.ToString() }),
                 new AsyncCallback(iar =>
                 {
                     try
                     {
                         AsyncResult result = (AsyncResult)iar;
                         TerminalPool.OnRead<IEnumerable<CoursesProDirectoryModel>> read = (TerminalPool.OnRead<IEnumerable<CoursesProDirectoryModel>>)result.AsyncDelegate;
                         IEnumerable<CoursesProDirectoryModel> en = read.EndInvoke(iar);
                         // Hidden before the null check, so an empty reply also clears the
                         // indicator.
                         IsWaitVisibility = Visibility.Collapsed;
                         if (en == null)
                         {
                             return;
                         }

                         // Same reference guard as the cloud tab. A reply for a course that is no
                         // longer current neither clears nor fills the list.
                         Application.Current.Dispatcher.Invoke(new Action(() =>
                         {
                             if (selectSchoolCoursePackage == model)
                                 SchoolProjectPackageList.Clear();
                         }));

                         foreach (var item in en)
                         {
                             // Projects arrive checked, so SureChoiceCommand takes them all unless
                             // the user unchecks some.
                             item.IsSelected = true;
                             Application.Current.Dispatcher.Invoke(new Action(() =>
                             {
                                 if (selectSchoolCoursePackage == model)
                                     SchoolProjectPackageList.Add(item);
                             }));
                         }
                     }
                     catch (Exception ex)
                     {
                         var logError = log4net.LogManager.GetLogger("Error");
                         logError.Error(ex.Message, ex);
                     }
                 }));
        }


        private RelayCommand _myCourseSelectedItemChangedCommand = null;
        /// <summary>
        /// Same unwrapping as the school tab's command. The course goes to MyCourseSelectedItem
        /// instead.
        /// </summary>
        public ICommand MyCourseSelectedItemChangedCommand
        {
            get
            {
                if (_myCourseSelectedItemChangedCommand == null)
                {
                    _myCourseSelectedItemChangedCommand = new RelayCommand(param =>
                    {
                        try
                        {
                            var _parameter = (Command.ExCommandParameter)param;
                            if (_parameter == null || _parameter.Parameter == null) return;
                            var selectedItem = _parameter.Parameter as CoursePackageModel;
                            if (selectedItem != null)
                            {
                                MyCourseSelectedItem(selectedItem);
                            }
                        }
                        catch (Exception ex)
                        {
                            var logError = log4net.LogManager.GetLogger("Error");
                            logError.Error(ex.Message, ex);
                        }
                    });
                }
                return _myCourseSelectedItemChangedCommand;
            }
        }

        /// <summary>
        /// Same flow as SchoolCourseSelectedItem, using the same GetCourseProjects command. It
        /// records the course in selectMyCoursePackage and fills MyCourseProjectPackageList.
        /// </summary>
        private void MyCourseSelectedItem(CoursePackageModel model)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                selectMyCoursePackage = model;
                MyCourseProjectPackageList.Clear();
            }));
            IsWaitVisibility = Visibility.Visible;
            TerminalPool.AsyncRead<IEnumerable<CoursesProDirectoryModel>>(TerminalPool.CommandList["GetCourseProjects"].SetValue(new string[] { model.Id.ToString() }),
                 new AsyncCallback(iar =>
                 {
                     try
                     {
                         AsyncResult result = (AsyncResult)iar;
                         TerminalPool.OnRead<IEnumerable<CoursesProDirectoryModel>> read = (TerminalPool.OnRead<IEnumerable<CoursesProDirectoryModel>>)result.AsyncDelegate;
                         IEnumerable<CoursesProDirectoryModel> en = read.EndInvoke(iar);
                         IsWaitVisibility = Visibility.Collapsed;
                         if (en == null)
                         {
                             return;
                         }

                         // Skipped when the user has since chosen another course in this tab, so a
                         // late reply leaves the newer list untouched.
                         Application.Current.Dispatcher.Invoke(new Action(() =>
                         {
                             if (selectMyCoursePackage == model)
                                 MyCourseProjectPackageList.Clear();
                         }));

                         foreach (var item in en)
                         {
                             item.IsSelected = true;
                             Application.Current.Dispatcher.Invoke(new Action(() =>
                             {
                                 if (selectMyCoursePackage == model)
                                     MyCourseProjectPackageList.Add(item);
                             }));
                         }
                     }
                     catch (Exception ex)
                     {
                         var logError = log4net.LogManager.GetLogger("Error");
                         logError.Error(ex.Message, ex);
                     }
                 }));
        }

        private RelayCommand _sureChoiceCommand = null;
        /// <summary>
        /// Confirms the dialog. Only an ImportCourseContentWindow parameter is accepted; anything
        /// else returns without creating a result or hiding anything.
        /// </summary>
        public ICommand SureChoiceCommand
        {
            get
            {
                if (_sureChoiceCommand == null)
                {
                    _sureChoiceCommand = new RelayCommand(param =>
                    {
                        if (param == null) return;
                        var page = param as ImportCourseContentWindow;
                        if (page == null) return;

                        CurrentImportCourseContent = new ImportCourseContentModel();
                        // Depends on CourseContentEnum values matching the tab indexes. For
                        // example, tab 1 yields the enum value 1.
                        CurrentImportCourseContent.ContentType = (CourseContentEnum)TabSelectedIndex;

                        switch (TabSelectedIndex)
                        {
                            case 0:
                                // Where is deferred, so Any and the loop below each rescan the
                                // live list and read IsSelected at that moment.
                                var model = CloudProjectPackageList.Where(c => c.IsSelected);
                                if (model.Any())
                                {
                                    // The cloud course comes from the last tree selection recorded
                                    // by SelectedItemChangedCommand, not from an IsSelected flag
                                    // on the list.
                                    CurrentImportCourseContent.CoursePackage = new ImportDirectoryModel { ID = selectCloudCoursePackage.Id, Name = selectCloudCoursePackage.Name };
                                    CurrentImportCourseContent.ProjectPackageList = new List<ImportDirectoryModel>();
                                    foreach (var item in model)
                                    {
                                        CurrentImportCourseContent.ProjectPackageList.Add(new ImportDirectoryModel { ID = item.Id, Name = item.Name });
                                    }
                                }
                                break;
                            case 1:
                                var model1 = SchoolProjectPackageList.Where(c => c.IsSelected);
                                if (model1.Any())
                                {
                                    // Takes the first course flagged IsSelected. If none is
                                    // flagged, CoursePackage stays unset but the checked projects
                                    // are still listed.
                                    var temp = SchoolCoursePackageList.FirstOrDefault(s => s.IsSelected);
                                    if (temp != null)
                                    {
                                        CurrentImportCourseContent.CoursePackage = new ImportDirectoryModel { ID = temp.Id, Name = temp.Title };
                                    }
                                    CurrentImportCourseContent.ProjectPackageList = new List<ImportDirectoryModel>();
                                    foreach (var item in model1)
                                    {
                                        CurrentImportCourseContent.ProjectPackageList.Add(new ImportDirectoryModel { ID = item.Id, Name = item.Name });
                                    }
                                }
                                break;
                            case 2:
                                // With no checked project, this case leaves both CoursePackage and
                                // ProjectPackageList unset.
                                var model2 = MyCourseProjectPackageList.Where(c => c.IsSelected);
                                if (model2.Any())
                                {
                                    var temp = MyCoursePackageList.FirstOrDefault(s => s.IsSelected);
                                    if (temp != null)
                                    {
                                        CurrentImportCourseContent.CoursePackage = new ImportDirectoryModel { ID = temp.Id, Name = temp.Title };
                                    }

                                    CurrentImportCourseContent.ProjectPackageList = new List<ImportDirectoryModel>();
                                    foreach (var item in MyCourseProjectPackageList.Where(c => c.IsSelected))
                                    {
                                        CurrentImportCourseContent.ProjectPackageList.Add(new ImportDirectoryModel { ID = item.Id, Name = item.Name });
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        // Runs for every tab, even when no project is checked; in that case the
                        // new model keeps only ContentType. The window is hidden rather than
                        // closed, and IsResult marks that the user confirmed.
                        page.IsResult = true;
                        page.Hide();
                    });
                }
                return _sureChoiceCommand;
            }
        }
    }
}
