/*
 * Code-behind for a list control whose toggle button switches the listbox between a wrap layout
 * style and a title list style. On Loaded, both styles are looked up from resources once and kept
 * in two fields, and each click then assigns one of them.
 */
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.ViewModel.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.ViewModel.TransMission;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.SchoolCourseLibrary
{
    /// <summary>
    /// ResoruceOrFOlderListControl.xaml 的交互逻辑
    /// </summary>
    public partial class ResourceOrFolderListControl : UserControl
    {
        Style listBoxWrapStyle;

        Style listBoxTitleStyle;

        public ResourceOrFolderListControl()
        {
            InitializeComponent();
            this.Loaded += ResourceOrFolderListControl_Loaded;
        }

        void ResourceOrFolderListControl_Loaded(object sender, RoutedEventArgs e)
        {
            // TryFindResource returns null instead of throwing when a key is missing, and the
            // as-cast gives null for a resource that is not a Style.
            listBoxWrapStyle = this.TryFindResource("WrapListBoxStyle") as Style;
            listBoxTitleStyle = this.TryFindResource("TiTleListBoxStyle") as Style;
        }

        private void btnBrowserChange_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so both false and null (indeterminate) select the
            // title style.
            if (btnBrowserChange.IsChecked == true)
            {
                listbox.Style = listBoxWrapStyle;

            }
            else
            {
                listbox.Style = listBoxTitleStyle;
            }
        }
    }
}
