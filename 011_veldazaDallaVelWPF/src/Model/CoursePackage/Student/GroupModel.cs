/*
 * Models for managing student groups. GroupModel is a bindable group with a title, a member list
 * and three commands whose handlers are assigned by whoever builds it. StudentOut is one member
 * row. DelGroupModel, CreateGroupModel and EditorGroupModel carry the ids, names and member id
 * lists for deleting, creating and editing a group. Of these properties, only GroupModel's Title
 * and Students raise change notifications.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ViewModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.Student
{
    public class GroupModel : ViewModelBase
    {
        /// <summary>
        /// 云班课Id
        /// </summary>
        public int CubeCourseGroupId { get; set; }

        private string _title;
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
        /// 小组成员
        /// </summary>
        private List<StudentOut> _students;
        public List<StudentOut> Students
        {
            get { return _students; }
            set
            {
                _students = value;
                // Replacing the list raises Students. Adding to or removing from the existing list
                // raises nothing, because List<T> has no change events, so a bound view keeps
                // showing the old members.
                this.RaisePropertyChanged("Students");
            }
        }

        /// <summary>
        /// 新建小组
        /// </summary>
        public ICommand AddGroupCommand { get; set; }

        /// <summary>
        /// 删除组
        /// </summary>
        public ICommand DelGroupCommand { get; set; }

        /// <summary>
        /// 编辑小组
        /// </summary>
        public ICommand EditorGroupCommand { get; set; }
    }

    public class StudentOut : ViewModelBase
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        public int StuId { get; set; }

        /// <summary>
        /// 学生姓名
        /// </summary>
        public string StuName { get; set; }

        /// <summary>
        /// 学生学号
        /// </summary>
        public string StuNumber { get; set; }

        /// <summary>
        /// 学生性别
        /// </summary>
        public int Gender { get; set; }

        /// <summary>
        /// Returns the first character of StuName, or an empty string when it is null or empty. For
        /// example, "Abc" gives "A". The value is computed on each read, and no notification is
        /// raised when StuName changes.
        /// </summary>
        public string InitialsName { get {
                if (!string.IsNullOrEmpty(StuName))
                {
                    return this.StuName.Substring(0, 1);
                }
                else
                    return "";
            } }
    }

    /// <summary>
    /// 删除小组实体类
    /// </summary>
    public class DelGroupModel
    {
        public int GroupId { get; set; }
    }

    /// <summary>
    /// 创建小组
    /// </summary>
    public class CreateGroupModel
    {
        /// <summary>
        /// 云班课Id
        /// </summary>
        public int CubeCourseId { get; set; }
        /// <summary>
        /// 小组名
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 小组成员
        /// </summary>
        public List<int> StudList { get; set; }
    }

    /// <summary>
    /// 编辑小组
    /// </summary>
    public class EditorGroupModel
    {
        /// <summary>
        /// 小组Id
        /// </summary>
        public int GroupId { get; set; }
        /// <summary>
        /// 小组名
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 小组成员
        /// </summary>
        public List<int> StudList { get; set; }
    }
}
