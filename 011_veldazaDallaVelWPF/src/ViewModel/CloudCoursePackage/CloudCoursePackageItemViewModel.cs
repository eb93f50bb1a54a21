using System;
using System.Collections.Specialized;
using veldaza.DallaVel.WPF.Model;

namespace veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage
{
    /// <summary>
    /// The cloud course package tab's view of one package: its folders, resources and tasks, with
    /// the same loading and downloads as the import dialog's (ImportCloudCoursePackageItemViewModel),
    /// kept in an instance of its own so that the tab and the dialog do not share a selection. Here
    /// nothing is imported: its items download, copy to the clipboard (for the course space to
    /// paste), and the breadcrumb's root goes back to the tab's list. A package the school has on
    /// trial lends its trial state and end to each item listed, so that their downloads are trial
    /// downloads.
    /// </summary>
    public class CloudCoursePackageItemViewModel : ImportCloudCoursePackageItemViewModel
    {
        private int trialStatus;
        private DateTime trialEndTime;

        /// <summary>
        /// Backs Instance. Each instance subscribes to the download pool's events, so call
        /// UnSubscribe on the old one before replacing it.
        /// </summary>
        public static new CloudCoursePackageItemViewModel _instance;

        public static new CloudCoursePackageItemViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CloudCoursePackageItemViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public CloudCoursePackageItemViewModel()
        {
            ResourceOrFolderModelList.CollectionChanged += ResourceOrFolderModelList_CollectionChanged;
        }

        /// <summary>Loads the package, whose trial state (0 bought, 1 trial) and trial end its items take.</summary>
        public void IntializeData(int coursePackageID, string name, int trialStatus, DateTime endDatetime)
        {
            this.trialStatus = trialStatus;
            trialEndTime = endDatetime;
            IntializeData(coursePackageID, name);
        }

        protected override int ImportType
        {
            get { return 0; }
        }

        protected override void ShowPackageList()
        {
            PageCloudCoursePackageViewModel.Instance.ShowSchoolCourseControl = PageCloudCoursePackageViewModel.Instance.CloudCoursePackageControl;
        }

        private void ResourceOrFolderModelList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ResourceOrFolderModel model in e.NewItems ?? new ResourceOrFolderModel[0])
            {
                model.TrialStatus = trialStatus;
                model.TrialEndTime = trialEndTime;
                model.CopyCommand = CopyCommand;
            }
        }
    }
}
