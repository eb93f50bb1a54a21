/*
 * Selectable directory entry for a course project list. Only IsSelected notifies bound views, and
 * it raises the event on every set, even an unchanged one.
 */
namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 课程项目路径列表
    /// </summary>
    public class CoursesProDirectoryModel : ViewModel.ViewModelBase
    {
        public int Id { get; set; }
        public string Name { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
    }
}
