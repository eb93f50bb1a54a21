/*
 * Lets the user pick a file from a course package to import into a task work page. The constructor
 * binds the shared ImportResourceInstance of ImportCloudCoursePackageViewModel, sets its import
 * type to 2 and starts on the course package list control. The import button checks which control
 * is showing. At the package list it refuses; in the package item view it requires one selected,
 * downloaded item of an allowed type and stores it in selectModel before closing.
 */
using System.Windows;
using System.Windows.Input;
using System.Linq;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// 从课程包资源中选择
    /// </summary>
    public partial class ImportCoursePackageTaskWork : CustomerWindow
    {
        /// <summary>
        /// 所选择的文件
        /// </summary>
        public ResourceOrFolderModel selectModel { get; set; }

        public ImportCoursePackageTaskWork()
        {
            InitializeComponent();

            //云端课程包,导入使用的是本地课程包,如果系统为32位并且是wn7时需要使用新的实例(不然会加载失败)
            if (Globals.Is32BitSystem && Globals.OperationSystem != "Windows 10")
            {
                // The static field must be cleared before ImportResourceInstance is read below,
                // since every later line goes through that property.
                ImportCloudCoursePackageViewModel._importResourceInstance = null;
            }

            this.DataContext = ImportCloudCoursePackageViewModel.ImportResourceInstance;
            ImportCloudCoursePackageViewModel.ImportResourceInstance.ImportType = 2;
            // Starting on the package list means Import is refused until the user opens a package.
            ImportCloudCoursePackageViewModel.ImportResourceInstance.ShowSchoolCourseControl = ImportCloudCoursePackageViewModel.ImportResourceInstance.CloudCoursePackageControl;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only presses within the top 50 pixels start a window drag, so that strip acts as a
            // title bar.
            if (e.ButtonState == MouseButtonState.Pressed && e.GetPosition(this).Y <= 50)
            {
                DragMove();
            }
            base.OnMouseLeftButtonDown(e);
        }

        public void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // A whole package cannot be imported; the user is told, and the window stays open.
            if (ImportCloudCoursePackageViewModel.ImportResourceInstance.ShowSchoolCourseControl == ImportCloudCoursePackageViewModel.ImportResourceInstance.CloudCoursePackageControl)
            {
                CustomerMssageBox.Info("不能导入课程包，请选择课程包内的文件！");
                return;
            }
            if (ImportCloudCoursePackageViewModel.ImportResourceInstance.ShowSchoolCourseControl == ImportCloudCoursePackageViewModel.ImportResourceInstance.ImportResOrTaskCloudCoursePackageItemControl)//只有是资源模式下才弹窗
            {
                // Only the first selected item whose type is Project, Folder, Micro or Img is
                // taken; selected items of other types are ignored.
                ResourceOrFolderModel model = ImportCloudCoursePackageItemViewModel.Instance.ResourceOrFolderModelList.FirstOrDefault(x => x.IsSelected && ((x.FileTypeEnum == FileTypeEnum.Project || x.FileTypeEnum == FileTypeEnum.Folder || x.FileTypeEnum == FileTypeEnum.Micro) || x.FileTypeEnum == FileTypeEnum.Img));
                if (model == null)
                {
                    Globals.ShowToolTip("请选择一个文件");
                    return;
                }
                // An item that has not been downloaded yet is rejected, and the window stays open.
                if (!model.IsDownloaded)
                {
                    Globals.ShowToolTip("请先下载要导入的文件");
                    return;
                }
                selectModel = model;
            }
            // This is also reached when a different control is showing, in which case selectModel
            // keeps its earlier value.
            this.Close();
        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This only delegates to the base class; the shared view model instance is kept, not
        /// reset, when the window closes.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
        }
    }
}
