using System;
using System.Collections.ObjectModel;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    /// <summary>
    /// The cloud (public) resource library: the school library's majors, tags, paging, downloads and
    /// upload notices over the public resource list (GetVECResourcesList, the same search), one for
    /// the library tab (Instance) and one for the add-resources dialog (AddResourcesInstance).
    /// </summary>
    public class PublicResourceViewModel : SchoolResourceViewModel
    {
        public PublicResourceViewModel(bool _isAddRes = false) : base(_isAddRes)
        {
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "VECTagBindViewModels")
                {
                    tagAction?.Invoke();
                }
            };
        }

        public static new PublicResourceViewModel _instance = null;

        public static new PublicResourceViewModel _addResourcesInstance = null;

        public static new PublicResourceViewModel Instance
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

        public static new PublicResourceViewModel AddResourcesInstance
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

        /// <summary>Run once the tag rows of the selected major are bound (the page sizes its rows).</summary>
        public Action tagAction;

        /// <summary>Shows a new total without moving the pager.</summary>
        public Action<int> pageChangeNumAction;

        protected override string ResourceListCommand { get { return "GetVECResourcesList"; } }

        /// <summary>The library's rows: the resources of the page last searched.</summary>
        public ObservableCollection<ResInfo> PublicResList
        {
            get { return ResList; }
        }
    }
}
