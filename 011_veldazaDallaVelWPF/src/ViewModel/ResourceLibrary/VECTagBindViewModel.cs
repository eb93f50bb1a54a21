/*
 * Groups the tags of one tag type for display under the type's name. UploadListViewModel fills
 * VECTagTypeName and UpLoadVECTagModels with one VECTagViewModel per tag and, when uploading,
 * reads back the checked ones; it sets neither Id nor VECTagModels. Each setter of the three
 * collection and name properties raises a change notification so bound views update.
 */
using veldaza.DallaVel.WPF.Model.CloudResource;
using System.Collections.ObjectModel;
namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    /// <summary>
    /// 虚拟教研室标签绑定实体
    /// </summary>
    public class VECTagBindViewModel : BaseViewModel
    {
        #region 声明变量

        string vecTagTypeName = null;
        ObservableCollection<ResourceBagRadioButtonsModel> vecTagModels = null;
        ObservableCollection<VECTagViewModel> upLoadVECTagModels = null;

        #endregion

        #region 属性

        public int Id { get; set; }
        public string VECTagTypeName
        {
            get
            {
                return vecTagTypeName;
            }
            set
            {
                vecTagTypeName = value;
                this.RaisePropertyChanged("VECTagTypeName");
            }
        }
        public ObservableCollection<ResourceBagRadioButtonsModel> VECTagModels
        {
            get { return vecTagModels; }
            set
            {
                vecTagModels = value;
                this.RaisePropertyChanged("VECTagModels");
            }
        }

        /// <summary>
        /// Holds the selectable tags of this group; Upload reads only the entries whose IsChecked
        /// is true.
        /// </summary>
        public ObservableCollection<VECTagViewModel> UpLoadVECTagModels
        {
            get { return upLoadVECTagModels; }
            set
            {
                upLoadVECTagModels = value;
                this.RaisePropertyChanged("UpLoadVECTagModels");
            }
        }

        #endregion
    }
}
