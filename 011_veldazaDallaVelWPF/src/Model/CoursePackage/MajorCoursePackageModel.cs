/*
 * Holds one node of a recursive course-package tree, and each node keeps children of its own type
 * in MajorCoursePackageList. Name, IsSelected and IsExpanded raise change notifications through
 * ViewModelBase, and the expand command is assigned from outside.
 */
using veldaza.DallaVel.WPF.ViewModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    public class MajorCoursePackageModel : ViewModelBase
    {
        public int Id { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        private bool _isExpanded = false;
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                NotifyPropertyChanged("IsExpanded");
            }
        }

        private ObservableCollection<MajorCoursePackageModel> _majorCoursePackageList = new ObservableCollection<MajorCoursePackageModel>();
        public ObservableCollection<MajorCoursePackageModel> MajorCoursePackageList
        {
            get { return _majorCoursePackageList; }
            set
            {
                // Replacing the collection raises no change notification, so a bound view keeps
                // showing the old children. Items added to or removed from the existing
                // ObservableCollection do reach the view.
                _majorCoursePackageList = value;
            }
        }

        public ICommand OpenExpandelCommand { get; set; }

    }
}
