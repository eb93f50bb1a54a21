/*
 * Builds the shopping list page. It picks the list's column count from the screen size, binds to
 * the singleton shopping view model and asks it to load its data. It also shows a notice when
 * there are no product codes.
 */
using veldaza.DallaVel.Core;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    ///     ShoppingPageView.xaml 的交互逻辑
    /// </summary>
    public partial class ShoppingPageView : UserControl
    {
        //ListView每行展示的列数
        public static int ListBoxColumns = 5;

        public ShoppingPageView()
        {
            // Five columns are used when the width-to-height ratio is above 1.6 and the width is
            // at least 1680. Every other screen gets four. The field is static, so each new page
            // overwrites the shared value.
            if (App.ScreenX / App.ScreenY > 1.6 && App.ScreenX >= 1680) //判断是否是16:10
            {
                ListBoxColumns = 5;
            }
            else
            {
                ListBoxColumns = 4;
            }

            // The column count is set before InitializeComponent, so markup that reads it while
            // loading sees the value for this screen.
            this.InitializeComponent();
            this.DataContext = ShoppingPageViewModel.Instance;

            ShoppingPageViewModel.Instance.InitShoppingData();

            // An empty product code list leaves the notice visible. One or more codes hide it.
            if (Globals.SoftDogProductCodeList.Count >= 1)
            {
                softDogTextBlock.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                softDogTextBlock.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 取消ListBoxItem的背景色选中，移动上去有背景色
        /// </summary>
        private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as ListBoxItem).IsSelected = true;
            // Leaving Handled false lets the mouse-down keep routing after the item has been
            // marked selected.
            e.Handled = false;
        }
    }
}
