/*
 * Supplies the student picker. It loads the enterprise's students, groups them into a major, class
 * and student tree, filters them by name into a search list, and keeps the chosen students in
 * SelectStudentList. One shared instance is exposed through Instance. InitializeComponent() builds
 * the tree, InitializeComponent(IList<int>) clears the search and preloads the selection from ids,
 * and Refresh rebuilds the tree. The select, remove and batch commands are handed to each tree
 * node and search item, so clicks on those items come back to this view model.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CoursePackage.Student;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using veldaza.DallaVel.WPF.View;
using veldaza.DallaVel.WPF.Command;
using System.Collections.ObjectModel;
using veldaza.UILibrary.Controls;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.Communication;
using System.Diagnostics;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse
{
    /// <summary>
    /// 选择学生模型
    /// </summary>
    public class SelectStudentViewModel : BaseViewModel
    {
        public static SelectStudentViewModel _instance = null;

        /// <summary>
        /// The first read creates the instance, and its constructor loads the students. Setting
        /// null makes the next read build a fresh, reloaded instance.
        /// </summary>
        public static SelectStudentViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SelectStudentViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        private string _searchStudentStr = "";
        public string SearchStudentStr
        {
            get
            {
                return _searchStudentStr;
            }
            set
            {
                // Each assignment runs the search immediately, so typing filters without invoking
                // SearchStudentCommand.
                _searchStudentStr = value;
                NotifyPropertyChanged("SearchStudentStr");

               
                if (string.IsNullOrEmpty(_searchStudentStr))
                {
                    IsSearchStudentVisibility = Visibility.Collapsed;
                }
                else
                {
                    IsSearchStudentVisibility = Visibility.Visible;

                    SearchStudentList.Clear();

                    if (StudentList != null)
                    {
                        // The filter is a case-sensitive substring test on Name. For example, "Li"
                        // matches "Li Ming" but not "li ming".
                        var searchList = StudentList.Where(s => s.Name.Contains(SearchStudentStr));
                        foreach (var item in searchList)
                        {
                            // Commands are attached so rows in the search results can select or
                            // remove the student.
                            item.SelectStudentCommand = SelectStudentCommand;
                            item.RemoveStudentCommand = RemoveStudentCommand;
                            SearchStudentList.Add(item);
                        }
                    }
                }
            }
        }

        public ObservableCollection<StudentModel> SearchStudentList { get; set; } = new ObservableCollection<StudentModel>();

        public ObservableCollection<StudentModel> SelectStudentList { get; set; } = new ObservableCollection<StudentModel>();

        public ObservableCollection<StudentViewModel> StudentViewList { get; set; } = new ObservableCollection<StudentViewModel>();

        private Visibility _isSearchStudentVisibility = Visibility.Collapsed;

        public Visibility IsSearchStudentVisibility
        {
            get
            {
                return _isSearchStudentVisibility;
            }
            set
            {
                _isSearchStudentVisibility = value;

                // IsContentVisibility is always set to the opposite of this value, so search
                // results and the normal content never show together.
                if(value == Visibility.Visible)
                {
                    IsContentVisibility = Visibility.Collapsed;
                }
                else
                {
                    IsContentVisibility = Visibility.Visible;
                }

                NotifyPropertyChanged("IsSearchStudentVisibility");
            }
        }


        private IList<StudentModel> _studentList;
        /// <summary>
        /// This is the flat source list used by search and by the id-based preselection. It stays
        /// null if loading returned nothing.
        /// </summary>
        public IList<StudentModel> StudentList
        {
            get
            {
                return _studentList;
            }
            set
            {
                _studentList = value;
            }
        }



        private RelayCommand _searchStudentCommand = null;

        private RelayCommand _selectStudentCommand = null;

        private RelayCommand _removeStudentCommand = null;

        private RelayCommand _batchSelectStudentCommand = null;

        private RelayCommand _removeAllStudentCommand = null;

        private RelayCommand _addSchoolStudentCommand = null;

        public SelectStudentViewModel()
        {
            // Loads students through GetDataList for the logged-in enterprise. Empty majors are
            // replaced with a fixed placeholder label whose node goes first. Each student becomes
            // a Type 3 node, either directly under its Type 1 major node or under a Type 2 class
            // node. Collection changes go through the UI dispatcher.
            InitializeComponent();
        }

        /// <summary>
        /// 初始化学生列表
        /// </summary>
        public void InitializeComponent()
        {
          

            IsNoDataVisibility = Visibility.Collapsed;

            StudentList = GetDataList<IList<StudentModel>>("GetSchoolCustomers", new string[] { Globals.LoginUserInfo.EnterpriseId.ToString() }, null);
            if (StudentList != null)
            {
                if (!StudentList.Any())
                {
                    IsNoDataVisibility = Visibility.Visible;
                }

                foreach (var item in StudentList)
                {
                    if (string.IsNullOrEmpty(item.Major))
                    {
                        item.Major = "无院系";
                    }

                    var marjo = StudentViewList.FirstOrDefault(m => m.Name == item.Major);
                    if (marjo == null)
                    {
                        marjo = new StudentViewModel { Type = 1, Name = item.Major, BatchSelectStudentCommand = BatchSelectStudentCommand };
                        if (marjo.Name == "无院系")
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                StudentViewList.Insert(0, marjo);
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                StudentViewList.Add(marjo);
                            });
                        }
                       
                    }

                    if (string.IsNullOrEmpty(item.Class))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            marjo.ChildStudentList.Add(new StudentViewModel
                            {
                                Type = 3,
                                Id = item.Id,
                                Name = item.Name,
                                UserName = item.UserName,
                                StudentNumber = item.StudentNumber,
                                Major = item.Major,
                                Class = item.Class,
                                SelectStudentCommand = SelectStudentCommand,
                                RemoveStudentCommand = RemoveStudentCommand
                            });
                        });
                    }
                    else
                    {
                        var clas = marjo.ChildStudentList.FirstOrDefault(c => c.Name == item.Class);
                        if (clas == null)
                        {
                            clas = new StudentViewModel { Type = 2, Name = item.Class, BatchSelectStudentCommand = BatchSelectStudentCommand };
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                marjo.ChildStudentList.Add(clas);
                            });
                        }

                        var stud = new StudentViewModel
                        {
                            Type = 3,
                            Id = item.Id,
                            Name = item.Name,
                            UserName = item.UserName,
                            StudentNumber = item.StudentNumber,
                            Major = item.Major,
                            Class = item.Class,
                            SelectStudentCommand = SelectStudentCommand,
                            RemoveStudentCommand = RemoveStudentCommand
                        };
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            clas.ChildStudentList.Add(stud);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 初始化已选择的学生列表
        /// </summary>
        /// <param name="selectUserId"></param>
        public void InitializeComponent(IList<int> selectUserId)
        {
            if (StudentList == null)
            {
                return;
            }

            SearchStudentStr = "";

            Application.Current.Dispatcher.Invoke(() =>
            {
                SelectStudentList.Clear();
            });

            if (selectUserId != null)
            {
                var selectStudentList = StudentList.Where(x => selectUserId.Contains(x.Id)).ToList();
                foreach (var item in selectStudentList)
                {
                    item.RemoveStudentCommand = RemoveStudentCommand;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        SelectStudentList.Add(item);
                    });
                }
            }
        }

        /// <summary>
        /// 搜索学生
        /// </summary>
        public ICommand SearchStudentCommand
        {
            get
            {
                if (_searchStudentCommand == null)
                {
                    _searchStudentCommand = new RelayCommand(param =>
                    {
                        // Unlike the SearchStudentStr setter, this command does not attach item
                        // commands, and it leaves the results untouched when the text is empty.
                        if (string.IsNullOrEmpty(SearchStudentStr))
                        {
                            return;
                        }

                        SearchStudentList.Clear();

                        if (StudentList != null)
                        {
                            var searchList = StudentList.Where(s => s.Name.Contains(SearchStudentStr));
                            foreach (var item in searchList)
                            {
                                SearchStudentList.Add(item);
                            }
                        }
                    });
                }
                return _searchStudentCommand;
            }
        }

        /// <summary>
        /// 选中学生到右边
        /// </summary>
        public ICommand SelectStudentCommand
        {
            get
            {
                if (_selectStudentCommand == null)
                {
                    _selectStudentCommand = new RelayCommand(param =>
                    {
                        // Only an ExCommandParameter whose Parameter is a StudentModel is acted
                        // on; any other argument is ignored.
                        var parameter = param as ExCommandParameter;
                        if (parameter == null)
                            return;
                        var model = parameter.Parameter as StudentModel;
                        if (model != null)
                        {
                            // Duplicates are detected by Id, so selecting the same student twice
                            // adds it once.
                            var tmp = SelectStudentList.FirstOrDefault(s => s.Id == model.Id);
                            if (tmp == null)
                            {
                                SelectStudentList.Add(model);
                            }
                        }
                    });
                }
                return _selectStudentCommand;
            }
        }

        /// <summary>
        /// 移除已选学生
        /// </summary>
        public ICommand RemoveStudentCommand
        {
            get
            {
                if (_removeStudentCommand == null)
                {
                    _removeStudentCommand = new RelayCommand(param =>
                    {
                        var model = param as StudentModel;
                        if (model != null)
                        {
                            // The lookup matches with == on the model rather than by Id.
                            var tmp = SelectStudentList.FirstOrDefault(s => s == model);
                            if (tmp != null)
                            {
                                SelectStudentList.Remove(model);
                            }
                        }
                    });
                }
                return _removeStudentCommand;
            }
        }

        /// <summary>
        /// 批量选择学生
        /// </summary>
        public ICommand BatchSelectStudentCommand
        {
            get
            {
                if (_batchSelectStudentCommand == null)
                {
                    _batchSelectStudentCommand = new RelayCommand(param =>
                    {
                        // The argument is a major or class node, and its whole subtree is walked.
                        var childStudentList = param as StudentViewModel;
                        if (childStudentList != null)
                        {
                            BatchSelectStudent(childStudentList.ChildStudentList);
                        }
                    });
                }
                return _batchSelectStudentCommand;
            }
        }

        /// <summary>
        /// 清空已选学生
        /// </summary>
        public ICommand RemoveAllStudentCommand
        {
            get
            {
                if (_removeAllStudentCommand == null)
                {
                    _removeAllStudentCommand = new RelayCommand(param =>
                    {
                        // Only the selection is cleared; the tree and search results stay as they
                        // are.
                        SelectStudentList.Clear();
                    });
                }
                return _removeAllStudentCommand;
            }
        }

        /// <summary>
        /// 导入学生
        /// </summary>
        public ICommand AddSchoolStudentCommand
        {
            get
            {
                if (_addSchoolStudentCommand == null)
                {
                    _addSchoolStudentCommand = new RelayCommand(param =>
                    {
                        // The address combines WebApiAddress2, the user's token and
                        // type=studentmanage. The picker is not reloaded afterwards, so new
                        // students appear only after Refresh.
                        var url = TerminalPool.WebApiAddress2 + "account/clientlogin?token=" + Globals.LoginUserInfo.Token + "&type=studentmanage";
                        Process.Start(url);
                    });
                }
                return _addSchoolStudentCommand;
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected override void Refresh()
        {
            // A true result from Globals.RepeatClick(1000) drops this refresh.
            if (Globals.RepeatClick(1000))
            {
                return;
            }

            base.Refresh();

            // The tree must be cleared first. InitializeComponent reuses any major node already
            // present and appends students to it, so skipping this step would list every student
            // twice.
            StudentViewList.Clear();

            InitializeComponent();

            // Assigning the property to itself reruns its setter, which filters the search results
            // again against the reloaded StudentList.
            SearchStudentStr = SearchStudentStr;
        }

        /// <summary>
        /// 批量选择学生
        /// </summary>
        /// <param name="viewModelList"></param>
        private void BatchSelectStudent(ObservableCollection<StudentViewModel> viewModelList)
        {
            // Walks depth first and adds every node whose Type is neither 1 nor 2 and whose Id is
            // not already selected. It descends into children whether or not the node was added.
            // For example, a class with two students, one already chosen, adds one.
            if (viewModelList != null)
            {
                foreach (var item in viewModelList)
                {
                    var tmp = SelectStudentList.FirstOrDefault(s => s.Id == item.Id);
                    if (tmp == null)
                    {
                        if (item.Type != 1 && item.Type != 2)
                        {
                            SelectStudentList.Add(item);
                        }
                    }
                    BatchSelectStudent(item.ChildStudentList);
                }
            }
        }
    }
}
