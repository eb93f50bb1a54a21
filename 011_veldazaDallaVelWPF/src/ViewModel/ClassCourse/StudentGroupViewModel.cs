/*
 * Lets a teacher split a course's students into groups and save the result back to the server.
 * GetCourseUserMap loads the student-to-group map on a background task and fills four shared
 * collections on the UI thread: the groups, all course students, the ungrouped students and a
 * filtered view of the ungrouped ones. The commands then move the same StudentModel instances
 * between a group's StudentList and NoGroupStudentList. CommandSelectGroupStudent opens the add
 * dialog, whose OK and Cancel commands act on CurrentSelectGroup. CommandSaveGroupMessage sends
 * one map entry per course student and closes the window once the server accepts it.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CoursePackage.Student;
using veldaza.DallaVel.WPF.View.ClassCourse.Student;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse
{
    public class StudentGroupViewModel :ViewModelBase
    {
        /// 搜索 - 学生名称
        private string _searchStudentStr = "";
        /// <summary>
        /// Each assignment rebuilds NoGroupSearchStudentList from NoGroupStudentList, so the
        /// filtered list only reflects the ungrouped list as it was when the text was last set.
        /// </summary>
        public string SearchStudentStr
        {
            get
            {
                return _searchStudentStr;
            }
            set
            {
                _searchStudentStr = value;
                NotifyPropertyChanged("SearchStudentStr");
                // An empty or null search copies every ungrouped student. Otherwise only names
                // containing the text are kept.
                NoGroupSearchStudentList.Clear();
                if (string.IsNullOrEmpty(_searchStudentStr))
                {
                    foreach (var mode in NoGroupStudentList)
                    {
                        NoGroupSearchStudentList.Add(mode);
                    }
                }
                else
                {
                    // string.Contains is an ordinal, case-sensitive match, so searching "an"
                    // matches "Zhang" but not "AN".
                    var list = NoGroupStudentList.Where(s => s.Name.Contains(SearchStudentStr));
                    foreach (var mode in list)
                    {
                        NoGroupSearchStudentList.Add(mode);
                    }
                }
            }
        }

        /// <summary>
        /// 自动分组-分组数量
        /// </summary>
        private int _GroupCount = 0;
        /// <summary>
        /// Used both as the number of groups found when loading and as the number of groups to
        /// create; AutomaticGroupCommand also uses it as the wrap point of its round-robin index.
        /// </summary>
        public int GroupCount
        {
            get { return _GroupCount; }
            set { _GroupCount = value; this.RaisePropertyChanged("GroupCount"); }
        }

        /// <summary>
        /// Set by GetCourseUserMap and sent with every map entry on save, so loading must happen
        /// before saving.
        /// </summary>
        private int CourseId;
        /// <summary>
        /// A UIElement takes the Dispatcher of the thread that creates it; this one is created with
        /// the view model, and GetCourseUserMap marshals its collection updates through it.
        /// </summary>
        private UIElement Element = new UIElement();
        private static StudentGroupViewModel _instance;
        /// <summary>
        /// Lazily created shared instance, so the dialogs and the course page work on the same
        /// collections; state lasts until GetCourseUserMap clears it for the next course.
        /// </summary>
        public static StudentGroupViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StudentGroupViewModel();
                }
                return _instance;
            }
        }
        /// <summary>
        /// 分组学生列表
        /// </summary>
        private ObservableCollection<StudentGroupModel> _groupStudentList = new ObservableCollection<StudentGroupModel>();
        /// <summary>
        /// Groups shown in the view. Their Id is a server group id after loading, but a number from
        /// 1 to n after CreateGroup.
        /// </summary>
        public ObservableCollection<StudentGroupModel> GroupStudentList
        {
            get { return _groupStudentList; }
            set { _groupStudentList = value; }
        }

        /// <summary>
        /// 未分组 - 学生
        /// </summary>
        private ObservableCollection<StudentModel> _noGroupStudentList = new ObservableCollection<StudentModel>();
        /// <summary>
        /// Students not in any group. The same objects also appear in CourseStudentList and in
        /// group lists, so Contains and Remove compare by reference.
        /// </summary>
        public ObservableCollection<StudentModel> NoGroupStudentList
        {
            get { return _noGroupStudentList; }
            set { _noGroupStudentList = value; }
        }

        /// <summary>
        /// 未分组 - 搜索后列表
        /// </summary>
        private ObservableCollection<StudentModel> _noGroupSearchStudentList = new ObservableCollection<StudentModel>();
        public ObservableCollection<StudentModel> NoGroupSearchStudentList
        {
            get { return _noGroupSearchStudentList; }
            set { _noGroupSearchStudentList = value; }
        }

        /// <summary>
        /// 课程所有学生列表
        /// </summary>
        private ObservableCollection<StudentModel> _courseStudentList = new ObservableCollection<StudentModel>();
        /// <summary>
        /// Every student in the course that was matched in the student list; the save command
        /// builds one map entry from each of them.
        /// </summary>
        public ObservableCollection<StudentModel> CourseStudentList
        {
            get { return _courseStudentList; }
            set { _courseStudentList = value; }
        }

        /// <summary>
        /// 选中的分组
        /// </summary>
        public StudentGroupModel CurrentSelectGroup { get; set; }

        public StudentGroupViewModel()
        {
        }

        /// <summary>
        /// 分组学生变量
        /// </summary>
        public void GetCourseUserMap(int courseId)
        {
            try
            {
                // The lists are cleared at once on the calling thread, and the server read runs
                // later on a task. This catch only sees exceptions raised before the task starts.
                CourseId = courseId;
                GroupStudentList.Clear();
                NoGroupStudentList.Clear();
                CourseStudentList.Clear();
                Task.Factory.StartNew((Action)(() =>
                {
                    // The result holds one row per course user with an optional group id. A null
                    // result leaves all lists empty.
                    var list = TerminalPool.Read<IEnumerable<CubeCourseUserMapModel>>(TerminalPool.CommandList["GetCourseUserMap"].SetValue(courseId.ToString()));
                    if (list != null)
                    {
                        // Anonymous types compare by value, so Distinct leaves one entry per group
                        // id, in order of first appearance.
                        var groups = list.Where(m => m.CubeCourseGroupId != null).Select(m => new { CubeCourseGroupId = m.CubeCourseGroupId }).Distinct();
                        // Set from the background task, before the UI work runs.
                        GroupCount = groups.Count();
                        // Collection changes must happen on the Dispatcher's thread, so building
                        // the groups and lists is done inside Invoke.
                        Element.Dispatcher.Invoke(new Action(() =>
                        {
                            int i =1;
                            foreach (var mode in groups)
                            {
                                // Titles count by load order, not by group id. For example, ids 7
                                // and 3 seen in that order become 分组1 and 分组2.
                                StudentGroupModel gm = new StudentGroupModel()
                                {
                                    Id = mode.CubeCourseGroupId.Value,
                                    Title = "分组"+ i++,
                                    CommandSelectGroupStudent = CommandSelectGroupStudent,
                                };
                                GroupStudentList.Add(gm);
                                var users = list.Where(m => m.CubeCourseGroupId == mode.CubeCourseGroupId);
                                foreach (var user in users)
                                {
                                    // Rows are matched by id against SelectStudentViewModel's
                                    // student list; users not found there are left out of every
                                    // list here.
                                    var s = SelectStudentViewModel.Instance.StudentList.FirstOrDefault(m => m.Id == user.UserId);
                                    if (s != null)
                                    {
                                        s.RemoveStudentCommand = RemoveStudentCommand;
                                        gm.StudentList.Add(s);
                                    }
                                }
                            }
                            // A second pass fills the course and ungrouped lists. A student with a
                            // group id goes only into CourseStudentList, because the first pass
                            // already put it in its group.
                            foreach (var user in list)
                            {
                                var s = SelectStudentViewModel.Instance.StudentList.FirstOrDefault(m => m.Id == user.UserId);
                                if (s != null)
                                {
                                    s.RemoveStudentCommand = RemoveStudentCommand;
                                    CourseStudentList.Add(s);
                                    if (user.CubeCourseGroupId == null)
                                    {
                                        NoGroupStudentList.Add(s);
                                    }
                                }
                            }
                        }));
                    }
                }));
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 根据分组数量生成分组
        /// </summary>
        /// <param name="gropuCount"></param>
        private void CreateGroup(int gropuCount)
        {
            try
            {
                // Replaces every group with new empty ones numbered 1 to gropuCount. A count of
                // zero or less leaves no groups.
                GroupStudentList.Clear();

                for (int i = 1; i <= gropuCount; i++)
                {
                    GroupStudentList.Add(new StudentGroupModel()
                    {
                        Id = i,
                        Title = "分组" + i,
                        CommandSelectGroupStudent = CommandSelectGroupStudent
                    });

                    // Puts every course student that is not already there back in the ungrouped
                    // list. The Contains check stops duplicates when this runs once per group.
                    foreach (var mode in CourseStudentList)
                    {
                        if (!NoGroupStudentList.Contains(mode))
                        {
                            NoGroupStudentList.Add(mode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        #region Command
        /// <summary>
        /// 自动分组
        /// </summary>
        private RelayCommand _automaticGroupCommand = null;
        public ICommand AutomaticGroupCommand
        {
            get
            {
                if (_automaticGroupCommand == null)
                {
                    _automaticGroupCommand = new RelayCommand(param =>
                    {
                        // Rebuilds the groups, then deals students out round-robin. With 5
                        // students and GroupCount 2, the groups get students 1, 3 and 5 and
                        // students 2 and 4.
                        CreateGroup(GroupCount);
                        int index = 0;
                        // With no groups (GroupCount zero or less) nothing is assigned, and every
                        // student stays ungrouped.
                        if (GroupStudentList.Count > 0)
                        {
                            foreach (var user in CourseStudentList)
                            {
                                GroupStudentList[index].StudentList.Add(user);
                                NoGroupStudentList.Remove(user);
                                index++;
                                if (index == GroupCount) index = 0;
                            }
                        }
                    });
                }
                return _automaticGroupCommand;
            }
        }

        /// <summary>
        /// 手动分组
        /// </summary>
        private RelayCommand _manualGroupCommand = null;
        public ICommand ManualGroupCommand
        {
            get
            {
                if (_manualGroupCommand == null)
                {
                    _manualGroupCommand = new RelayCommand(param =>
                    {
                        // Creates empty groups and leaves every student ungrouped, ready to be
                        // added through the add dialog.
                        CreateGroup(GroupCount);
                    });
                }
                return _manualGroupCommand;
            }
        }

        /// <summary>
        /// 移除学生
        /// </summary>
        private RelayCommand _removeStudentCommand = null;
        public ICommand RemoveStudentCommand
        {
            get
            {
                if (_removeStudentCommand == null)
                {
                    _removeStudentCommand = new RelayCommand(param =>
                    {
                        // Takes the student from the first group that holds it and returns it to
                        // the ungrouped list. A student in no group is left unchanged.
                        var mode = param as StudentModel;
                        if (mode != null)
                        {
                            foreach (var gmode in GroupStudentList)
                            {
                                if (gmode.StudentList.Contains(mode))
                                {
                                    // Clearing IsSelected means the student does not show as
                                    // already picked the next time the add dialog lists ungrouped
                                    // students.
                                    mode.IsSelected = false;
                                    gmode.StudentList.Remove(mode);
                                    NoGroupStudentList.Add(mode);
                                    break;
                                }
                            }
                        }
                    });
                }
                return _removeStudentCommand;
            }
        }

        /// <summary>
        /// 添加学生到某组
        /// </summary>
        private RelayCommand _commandSelectGroupStudent = null;
        public ICommand CommandSelectGroupStudent
        {
            get
            {
                if (_commandSelectGroupStudent == null)
                {
                    _commandSelectGroupStudent = new RelayCommand(param =>
                    {
                        try
                        {
                            if (param == null) return;
                            // Resetting the search fills the dialog's filtered list with every
                            // ungrouped student.
                            SearchStudentStr = "";
                            var mode = param as StudentGroupModel;
                            if (mode == null) return;
                            // CommandSelectGroupStudentOk adds the picked students to this group,
                            // so it must be set before the dialog opens.
                            CurrentSelectGroup = mode;
                            GroupAddStudent addStudent = new GroupAddStudent();
                            // ShowDialog does not return until the add dialog is closed.
                            addStudent.ShowDialog();//阻止
                        }
                        catch (Exception ex)
                        {
                            ILog log = LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    });
                }
                return _commandSelectGroupStudent;
            }
        }

        /// <summary>
        /// 添加学生到某组
        /// </summary>
        private RelayCommand _commandSelectGroupStudentOk = null;
        public ICommand CommandSelectGroupStudentOk
        {
            get
            {
                if (_commandSelectGroupStudentOk == null)
                {
                    _commandSelectGroupStudentOk = new RelayCommand(param =>
                    {
                        try
                        {
                            // The query is lazy. It is read in full here, before the loop below
                            // clears the flags and removes items; the other order would leave
                            // nothing selected to add.
                            var list = NoGroupStudentList.Where(m => m.IsSelected);
                            foreach (var student in list)
                            {
                                CurrentSelectGroup.StudentList.Add(student);
                            }
                            // Decrementing i after a removal rechecks the slot that the next item
                            // moved into. For [A*, B*, C], removing A at 0 makes i -1, then 0, so
                            // B is checked next.
                            for (int i = 0; i < NoGroupStudentList.Count; i++)
                            {
                                if (NoGroupStudentList[i].IsSelected)
                                {
                                    NoGroupStudentList[i].IsSelected = false;
                                    NoGroupStudentList.Remove(NoGroupStudentList[i]);
                                    i--;
                                }
                            }
                            // The students have already moved. Only closing the dialog depends on
                            // a window being passed.
                            if (param == null)
                            {
                                return;
                            }
                            var window = param as Window;
                            window?.Close();
                        }
                        catch (Exception ex)
                        {
                            ILog log = LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    });
                }
                return _commandSelectGroupStudentOk;
            }
        }

        /// <summary>
        /// 添加学生到某组 - 取消
        /// </summary>
        private RelayCommand _commandSelectGroupStudentCancel = null;
        public ICommand CommandSelectGroupStudentCancel
        {
            get
            {
                if (_commandSelectGroupStudentCancel == null)
                {
                    _commandSelectGroupStudentCancel = new RelayCommand(param =>
                    {
                        // Without a window, the selections are kept and nothing closes.
                        if (param == null)
                        {
                            return;
                        }
                        // Unticks every picked student so that the next dialog opens with nothing
                        // selected; no student changes list.
                        for (int i = 0; i < NoGroupStudentList.Count; i++)
                        {
                            if (NoGroupStudentList[i].IsSelected)
                            {
                                NoGroupStudentList[i].IsSelected = false;
                            }
                        }
                        var window = param as Window;
                        window?.Close();
                    });
                }
                return _commandSelectGroupStudentCancel;
            }
        }

        /// <summary>
        /// 保存分组信息
        /// </summary>
        private RelayCommand _commandSaveGroupMessage = null;
        public ICommand CommandSaveGroupMessage
        {
            get
            {
                if (_commandSaveGroupMessage == null)
                {
                    _commandSaveGroupMessage = new RelayCommand(param =>
                    {
                        try
                        {
                            // One entry per course student: the id of the first group whose list
                            // has a student with the same Id, or a null group id when the student
                            // is in no group.
                            List<CubeCourseUserMapModel> list = new List<CubeCourseUserMapModel>();
                            foreach (var user in CourseStudentList)
                            {
                                // Compares by Id rather than by reference, so a different instance
                                // with the same id still counts as grouped.
                                var group = GroupStudentList.Where(m => m.StudentList.Count(user1 => user1.Id == user.Id) > 0).FirstOrDefault();
                                if (group == null)
                                    list.Add(new CubeCourseUserMapModel()
                                    {
                                        CubeCourseGroupId = null,
                                        UserId = user.Id,
                                        CubeCourseId = CourseId
                                    });
                                else
                                    list.Add(new CubeCourseUserMapModel()
                                    {
                                        CubeCourseGroupId = group.Id,
                                        UserId = user.Id,
                                        CubeCourseId = CourseId
                                    });
                            }
                            // The request runs asynchronously, and the callback below gets its
                            // result. The log arguments read SelectedCourseInfo.TitleClassName at
                            // once.
                            TerminalPool.AsyncRead<int>(TerminalPool.CommandList["UpdateCourseGroups"].SetValue(new[] { CourseId.ToString() }, list).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", PageMyCourseViewModel.Instance.SelectedCourseInfo.TitleClassName), (iar) =>
                            {
                                try
                                {
                                    // AsyncResult.AsyncDelegate returns the delegate that started
                                    // the call, and EndInvoke on it gets the int returned by the
                                    // server.
                                    System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                                    TerminalPool.OnRead<int> del = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                                    int i = del.EndInvoke(iar);
                                    // A return of 0 is treated as a refusal because a task is in
                                    // progress; a warning is shown and the window stays open.
                                    if (i == 0)
                                    {
                                        CustomerMssageBox.Warning("存在正在进行的任务，无法分组。");
                                        return;
                                    }
                                    // Updates the course's student count shown on the course page
                                    // to the number of course students here.
                                    if (PageMyCourseViewModel.Instance.SelectedCourseInfo != null)
                                    {
                                        PageMyCourseViewModel.Instance.SelectedCourseInfo.StudentCount = CourseStudentList.Count();
                                    }
                                    CustomerMssageBox.Succes("保存成功。");
                                    if (param == null)
                                    {
                                        return;
                                    }
                                    // The callback can run off the UI thread, so setting
                                    // DialogResult to true and closing the window go through the
                                    // application Dispatcher.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        var window = param as Window;
                                        window.DialogResult = true;
                                        window?.Close();
                                    }));

                                }
                                catch (Exception ex)
                                {
                                    ILog log = LogManager.GetLogger("Error");
                                    log.Error(ex.Message, ex);
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            ILog log = LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    });
                }
                return _commandSaveGroupMessage;
            }
        }
        #endregion
    }
}
