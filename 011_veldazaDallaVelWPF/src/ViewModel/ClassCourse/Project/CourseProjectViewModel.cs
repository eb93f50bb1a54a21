using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using veldaza.Communication;
using veldaza.DallaVel.WPF.Model.CoursePackage;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project
{
    /// <summary>
    /// The project tree of the course that is open: its chapters (directories) as the platform lists
    /// them for the teacher (DirectoryList), each under its parent, and the title of the task whose
    /// scores are exported.
    /// </summary>
    public class CourseProjectViewModel : BaseViewModel
    {
        public static CourseProjectViewModel _instance;

        public static CourseProjectViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CourseProjectViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>The course whose tree is shown.</summary>
        public int CourseId { get; private set; }

        /// <summary>Whether the tree may be changed: only while the course has not ended.</summary>
        public bool IsEditable { get; private set; }

        /// <summary>The chapters at the top of the tree; each holds its children.</summary>
        public ObservableCollection<TreeCourseProjectModel> TreeProjectList { get; } = new ObservableCollection<TreeCourseProjectModel>();

        /// <summary>The title a score export writes at the top of its sheet.</summary>
        public string ExportTaskTitle { get; set; }

        /// <summary>Loads the tree of the course.</summary>
        public void Initializetion(int courseId, bool isEditable)
        {
            CourseId = courseId;
            IsEditable = isEditable;
            TreeProjectList.Clear();
            List<TreeCourseProjectModel> directories = TerminalPool.Read<List<TreeCourseProjectModel>>(TerminalPool.CommandList["DirectoryList"].SetValue(courseId.ToString()));
            if (directories == null)
            {
                return;
            }
            foreach (TreeCourseProjectModel directory in directories.OrderBy(d => d.Order))
            {
                TreeCourseProjectModel parent = directories.FirstOrDefault(d => d.Id == directory.ParentId && d != directory);
                if (parent == null)
                {
                    TreeProjectList.Add(directory);
                }
                else
                {
                    parent.TreeCourseProjectModelList.Add(directory);
                }
            }
        }
    }
}
