/*
 * Holds the list of resource or folder entries for a cloud course package, starting empty and
 * calling the base NotifyPropertyChanged with "Children" whenever the list is replaced.
 */
using ssk.Model;
using System.Collections.ObjectModel;

namespace veldaza.DallaVel.WPF.Model.CloudCoursePackage
{
    public class CloudCoursePackageNavigateModel : abstractBaseInfo
    {
        /// <summary>
        /// Starts empty, so the getter returns null only if a caller assigns null.
        /// </summary>
        private ObservableCollection<ResourceOrFolderModel> _children = new ObservableCollection<ResourceOrFolderModel>();
        public ObservableCollection<ResourceOrFolderModel> Children
        {
            get { return _children; }
            set { 
                  _children = value;
                  // Runs only when the whole collection is swapped; adding or removing items is
                  // reported by the ObservableCollection itself.
                  NotifyPropertyChanged("Children");
                }
        }
    }
}
