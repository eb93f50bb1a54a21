/*
 * Hosts the shopping area and fills it when the control loads. With a network connection it puts
 * the shopping list page and the item page into one panel; without one it shows a no-network page
 * instead. The ShowView message then switches which of the two shopping children is visible. Uid
 * tags on the children let a later Loaded event see that the right content is already in place, so
 * it is not rebuilt.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core.Util;
using veldaza.DallaVel.TrainingCenter.Controls;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    ///     TabShoppingView.xaml 的交互逻辑
    /// </summary>
    public partial class TabShoppingView : UserControl
    {
        public TabShoppingView()
        {
            InitializeComponent();
            Messenger.Default.Register<int>(this, "ShowView", ShowView); //控制shoppingcenter显示
            this.Loaded += TabShoppingView_Loaded;
        }

        private void ShowView(int i)
        {
            // A value of 1 shows the list page (child 0) and hides the item page (child 1). Any
            // other value does the reverse.
            if (i == 1)
            {
                ShoppingContent.Children[0].Visibility = System.Windows.Visibility.Visible;
                ShoppingContent.Children[1].Visibility = System.Windows.Visibility.Hidden;
            }

            else
            {
                ShoppingContent.Children[1].Visibility = System.Windows.Visibility.Visible;
                ShoppingContent.Children[0].Visibility = System.Windows.Visibility.Hidden;
            }      
        }

        private void TabShoppingView_Loaded(object sender, RoutedEventArgs e)
        {
            if (NetWorkHeartbeat.Instance.NetConnected)
            {
                // Loaded can fire again when the control is shown again, so an existing list page
                // is kept as it is.
                if (ShoppingContent.Children.Count > 0 && ShoppingContent.Children[0].Uid == "ShoppingPageView")
                {
                    return;
                }
                ShoppingContent.Children.Clear();
                var shoppingPageView = new ShoppingPageView();
                shoppingPageView.Uid = "ShoppingPageView";
                // The list page must be added before the item page, because ShowView addresses
                // them as children 0 and 1.
                ShoppingContent.Children.Add(shoppingPageView);

                var shoppingItemView = new ShoppingItemView();
                shoppingItemView.Uid = "ShoppingItemView";
                ShoppingContent.Children.Add(shoppingItemView);

                // The area starts on the list page.
                ShowView(1);
            }
            else
            {
                if (ShoppingContent.Children.Count > 0 && ShoppingContent.Children[0].Uid == "NoNetworkPage")
                {
                    return;
                }
                var noNetworkPage = new NoNetworkPage();
                noNetworkPage.Uid = "NoNetworkPage";
                ShoppingContent.Children.Clear();
                ShoppingContent.Children.Add(noNetworkPage);
            }
        }
    }
}
