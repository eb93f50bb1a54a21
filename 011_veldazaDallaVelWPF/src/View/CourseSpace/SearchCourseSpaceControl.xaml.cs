/*
 * Search-result version of the course space list, with the same wide and narrow style toggle
 * loaded once on Loaded and a download button that is enabled only while an item is selected.
 */
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.CourseSpace
{
    /// <summary>
    /// SearchCourseSpaceControl.xaml 的交互逻辑
    /// </summary>
    public partial class SearchCourseSpaceControl : UserControl
    {
        private Style searchListBoxWrapStyle;
        private Style searchListBoxTitleStyle;

        public SearchCourseSpaceControl()
        {
            this.Loaded += SearchCourseSpaceControl_Loaded;
            InitializeComponent();
        }

        /// <summary>
        /// 加载样式
        /// </summary>
        private void SearchCourseSpaceControl_Loaded(object sender, RoutedEventArgs e)
        {
            searchListBoxWrapStyle = FindResource("SearchListBoxWrapStyle") as Style;
            searchListBoxTitleStyle = FindResource("SearchListBoxTitleStyle") as Style;
        }

        /// <summary>
        /// 根据listbox的选中项设置下载按钮是否可用
        /// </summary>
        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With nothing selected (index -1) download is disabled; this view has no delete
            // action to toggle.
            if (listbox.SelectedIndex == -1)
            {
                btnDownLoad.IsEnabled = false;
            }
            else
            {
                btnDownLoad.IsEnabled = true;
            }
        }

        public void btnBrowserChange_Click(object sender, RoutedEventArgs e)
        {
            // Only an IsChecked of true picks the wrap style; false or null picks the title style.
            if (btnBrowserChange.IsChecked == true) //宽图
            {
                listbox.Style = searchListBoxWrapStyle;
            }
            else //窄图
            {
                listbox.Style = searchListBoxTitleStyle;
            }
        }
    }
}
