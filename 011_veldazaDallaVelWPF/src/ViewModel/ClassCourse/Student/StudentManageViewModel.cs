using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using veldaza.Communication;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CoursePackage.Student;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.Student
{
    /// <summary>
    /// The students of the course that is open, by group: the groups with their members
    /// (GetStudentManageGroupList), the students in no group (GetCourseUnGroupStudents), and all of
    /// them as one list (SelectStudentList) for the course's other screens. A group is deleted
    /// through its DelGroupCommand.
    /// </summary>
    public class StudentManageViewModel : BaseViewModel
    {
        private static StudentManageViewModel _instance;

        public static StudentManageViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StudentManageViewModel();
                }
                return _instance;
            }
        }

        public int CourseId { get; private set; }

        public ObservableCollection<GroupModel> GroupList { get; } = new ObservableCollection<GroupModel>();

        public ObservableCollection<StudentOut> UnGroupStudentList { get; } = new ObservableCollection<StudentOut>();

        /// <summary>Every student of the course, with the group each one is in.</summary>
        public ObservableCollection<CourseStudentModel> SelectStudentList { get; } = new ObservableCollection<CourseStudentModel>();

        /// <summary>Loads the groups and students of the course.</summary>
        public void Initializetion(int courseId)
        {
            CourseId = courseId;
            GroupList.Clear();
            UnGroupStudentList.Clear();
            SelectStudentList.Clear();
            List<GroupModel> groups = TerminalPool.Read<List<GroupModel>>(TerminalPool.CommandList["GetStudentManageGroupList"].SetValue(courseId.ToString())) ?? new List<GroupModel>();
            List<StudentOut> unGrouped = TerminalPool.Read<List<StudentOut>>(TerminalPool.CommandList["GetCourseUnGroupStudents"].SetValue(courseId.ToString())) ?? new List<StudentOut>();
            foreach (GroupModel group in groups)
            {
                group.DelGroupCommand = new RelayCommand(p => DeleteGroup(group));
                GroupList.Add(group);
                foreach (StudentOut student in group.Students ?? new List<StudentOut>())
                {
                    SelectStudentList.Add(new CourseStudentModel { Id = student.StuId, Name = student.StuName, StudentNumber = student.StuNumber, GroupID = group.CubeCourseGroupId, GroupName = group.Title });
                }
            }
            foreach (StudentOut student in unGrouped)
            {
                UnGroupStudentList.Add(student);
                SelectStudentList.Add(new CourseStudentModel { Id = student.StuId, Name = student.StuName, StudentNumber = student.StuNumber });
            }
        }

        /// <summary>Deletes the group after asking; its students go back to no group.</summary>
        private void DeleteGroup(GroupModel group)
        {
            if (!CustomerMssageBox.Question("确定删除小组“" + group.Title + "”吗？"))
            {
                return;
            }
            TerminalPool.Write<bool>(TerminalPool.CommandList["DeleteStudentGroup"].SetValue(null, new DelGroupModel { GroupId = group.CubeCourseGroupId }));
            Initializetion(CourseId);
        }
    }
}
