/*
 * Models for picking students by group. StudentGroupModel is a group header whose students sit in
 * an ObservableCollection, so a bound list follows adds and removes. StudentModel is a student row
 * with two display helpers. StudentViewModel adds a type, a batch-select command and a nested
 * collection of child students. StudentModel's properties are plain auto-properties that raise no
 * notifications, so ViewName and InitialsName are read when bound and are not refreshed if Name or
 * UserName change later.
 */
using veldaza.DallaVel.WPF.ViewModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.Student
{
    /// <summary>
    /// 学生小组模式
    /// </summary>
    public class StudentGroupModel
    {
        /// <summary>
        /// 点击小组命令，展开学生ListItem
        /// </summary>
        public ICommand CommandSelectGroupStudent { get; set; }

        /// <summary>
        /// 小组ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 小组名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 学生容器
        /// </summary>
        public ObservableCollection<StudentModel> StudentList { get; set; } = new ObservableCollection<StudentModel>();
    }

    public class StudentModel: ViewModelBase
    {
        /// <summary>
        /// 学生ID
        /// </summary>
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 学生的姓名、学号
        /// </summary>
        public string UserName { get; set; }

        public string StudentNumber { get; set; }

        public string Major { get; set; }
        public string Class { get; set; }

        public ICommand SelectStudentCommand { get; set; }

        public ICommand RemoveStudentCommand { get; set; }

        public ICommand RemoveStudentsCommand { get; set; }

        /// <summary>
        /// Shows Name alone when UserName is null or empty, otherwise Name followed by UserName in
        /// parentheses. For example, Name "A" with UserName "1001" gives "A(1001)".
        /// </summary>
        public string ViewName {
            get {
                if (string.IsNullOrEmpty(UserName))
                {
                    return this.Name;
                }
                else
                {
                    return this.Name + "(" + this.UserName + ")";
                }
            }
        }

        /// <summary>
        /// Returns the first character of Name, or an empty string when Name is null or empty.
        /// </summary>
        public string InitialsName {
            get {
                if (!string.IsNullOrEmpty(Name))
                {
                    return this.Name.Substring(0, 1);
                }
                else
                    return "";
            } }

        public int Sex { get; set; }
    }

    public class StudentViewModel : StudentModel
    {
        public int Type { get; set; }
        /// <summary>
        /// ChildStudentList below starts as an empty collection, so callers can add children
        /// without a null check.
        /// </summary>
        public ICommand BatchSelectStudentCommand { get; set; }

        /// <summary>
        /// 学生容器
        /// </summary>
        public ObservableCollection<StudentViewModel> ChildStudentList { get; set; } = new ObservableCollection<StudentViewModel>();
    }
}
