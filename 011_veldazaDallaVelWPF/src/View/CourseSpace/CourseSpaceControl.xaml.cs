/*
 * Code-behind for the course space list. It swaps the list between wide and narrow item styles,
 * enables delete and download only while an entry is selected, keeps the navigation strip scrolled
 * to its end, and finishes inline renames by handing the new name to the view model in its
 * DataContext. The two styles are looked up once on Loaded and reused by the view toggle.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.ViewModel.CourseSpace;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.CourseSpace
{
    /// <summary>
    /// CourseSpaceControl.xaml 的交互逻辑
    /// </summary>
    public partial class CourseSpaceControl : UserControl
    {
        private Style listBoxWrapStyle;
        private Style listBoxTitleStyle;

        public CourseSpaceControl()
        {
            // Styles are fetched in the Loaded handler, so the view toggle gets them only once the
            // control has loaded.
            this.Loaded += CourseSpaceControl_Loaded;
            InitializeComponent();
        }

        /// <summary>
        /// 加载样式
        /// </summary>
        private void CourseSpaceControl_Loaded(object sender, RoutedEventArgs e)
        {
            listBoxWrapStyle = FindResource("ListBoxWrapStyle") as Style;
            listBoxTitleStyle = FindResource("ListBoxTitleStyle") as Style;
        }

        /// <summary>
        /// 根据listbox的选中项设置按钮是否可用
        /// </summary>
        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which disables both actions together.
            if (listbox.SelectedIndex == -1)
            {
                btnDelete.IsEnabled = false;
                btnDownLoad.IsEnabled = false;
            }
            else
            {
                btnDelete.IsEnabled = true;
                btnDownLoad.IsEnabled = true;
            }
        }

        /// <summary>
        /// 重命名：the name typed in an entry's editor is checked against the folder
        /// (UpdateModeling) and saved (UpdateModel); the editor then closes.
        /// </summary>
        private void txtRename_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            Model.FileInfoViewModel model = textBox.DataContext as Model.FileInfoViewModel;
            PageCourseSpaceViewModel viewModel = DataContext as PageCourseSpaceViewModel;
            // IsEditor gates the commit: it is cleared before anything else, so a second LostFocus
            // on the same editor returns here without saving twice.
            if (model == null || viewModel == null || !model.IsEditor)
                return;
            model.IsEditor = false;
            // The name is saved only if it differs and UpdateModeling accepts it; a rejected or
            // unchanged name leaves model.Name as it was, while the editor still closes.
            if (textBox.Text != model.Name && viewModel.UpdateModeling(textBox.Text))
            {
                model.Name = textBox.Text;
                viewModel.UpdateModel(model);
            }
        }

        private void NavigateListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolling to the right end keeps the last entries of the navigation list in view
            // whenever its selection changes.
            scroNavigate.ScrollToRightEnd();
        }

        public void btnBrowserChange_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; only true picks the wrap style, so null falls through
            // to the title style.
            if (btnBrowserChange.IsChecked == true) //宽图
            {
                listbox.Style = listBoxWrapStyle;
            }
            else //窄图
            {
                listbox.Style = listBoxTitleStyle;
            }
        }
    }
}
