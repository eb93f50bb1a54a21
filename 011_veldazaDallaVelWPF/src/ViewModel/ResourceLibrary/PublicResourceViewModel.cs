using System.Collections.ObjectModel;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    /// <summary>
    /// The cloud (public) resource library: a resource library view model of its own
    /// (SchoolResourceViewModel's majors, tags, paging, downloads and upload notices), one for the
    /// library tab (Instance) and one for the add-resources dialog (AddResourcesInstance); its rows
    /// are PublicResList.
    /// </summary>
    public class PublicResourceViewModel
    {
        private readonly SchoolResourceViewModel library;

        public PublicResourceViewModel(bool _isAddRes = false)
        {
            library = new SchoolResourceViewModel(_isAddRes);
        }

        public static PublicResourceViewModel _instance = null;

        public static PublicResourceViewModel _addResourcesInstance = null;

        public static PublicResourceViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PublicResourceViewModel();
                }
                return _instance;
            }
        }

        public static PublicResourceViewModel AddResourcesInstance
        {
            get
            {
                if (_addResourcesInstance == null)
                {
                    _addResourcesInstance = new PublicResourceViewModel(true);
                }
                return _addResourcesInstance;
            }
        }

        /// <summary>The library's rows: the resources of the page last searched.</summary>
        public ObservableCollection<ResInfo> PublicResList
        {
            get { return library.ResList; }
        }

        /// <summary>Stops listening to the transfer pools.</summary>
        public void UnSubscribe()
        {
            library.UnSubscribe();
        }
    }
}
