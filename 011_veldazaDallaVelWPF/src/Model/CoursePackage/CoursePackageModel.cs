/*
 * Selectable course package entry for lists. Only IsSelected raises a change notification, so
 * setting Id, CoursePackageId or Title after binding does not refresh the view.
 */
using veldaza.DallaVel.WPF.ViewModel;
using veldaza.DallaVel.WPF.ViewModel.QuestionBank;
using ssk.Model;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 课程包Model
    /// </summary>
    public class CoursePackageModel : ViewModelBase
    {
        public int Id { get; set; }
        public int CoursePackageId { get; set; }
        public string Title { get; set; }
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The notification is raised on every set, even when the value is unchanged.
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
    }
}
