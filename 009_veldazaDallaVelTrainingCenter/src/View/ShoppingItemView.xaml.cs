/*
 * Loads the shopping item markup and gives each instance its own new view model, so item views
 * share no state through their data context.
 */
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    ///     ShoppingItemView.xaml 的交互逻辑
    /// </summary>
    public partial class ShoppingItemView : UserControl
    {
        public ShoppingItemView()
        {
            this.InitializeComponent();
            this.DataContext = new ShoppingItemViewModel();
        }
    }
}
