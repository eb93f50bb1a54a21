/*
 * Sets up the import view for shared courseware by binding
 * ImportCloudCoursePackageViewModel.ImportResourceInstance and choosing the cloud package content
 * to show.
 */
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;

namespace veldaza.DallaVel.WPF.View.CloudCoursePackage
{
    /// <pbr>
    ///导入共享课件
    /// </pbr>
    public partial class ImportCloudCoursePackage : UserControl
    {
        public ImportCloudCoursePackage()
        {
            InitializeComponent();
            // On a 32-bit system whose OperationSystem is not "Windows 10", the stored instance
            // field is cleared before ImportResourceInstance is read below.
            if(Globals.Is32BitSystem && Globals.OperationSystem != "Windows 10")
                ImportCloudCoursePackageViewModel._importResourceInstance=null;
            this.DataContext = ImportCloudCoursePackageViewModel.ImportResourceInstance;
            //依此设置显示云课件包
            ImportCloudCoursePackageViewModel.ImportResourceInstance.ImportType = 1;
            ImportCloudCoursePackageViewModel.ImportResourceInstance.ShowSchoolCourseControl =
                ImportCloudCoursePackageViewModel.ImportResourceInstance.CloudCoursePackageControl;
        }

    }
}
