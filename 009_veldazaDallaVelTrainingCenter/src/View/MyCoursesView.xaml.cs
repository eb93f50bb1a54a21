/*
 * Binds a user control to a new MyCoursesViewModel and selects a list item as soon as the mouse
 * goes down anywhere inside it.
 */
using veldaza.DallaVel.TrainingCenter.Controls;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// MyCoursesView.xaml 的交互逻辑
    /// </summary>
    public partial class MyCoursesView : UserControl
    {
        public MyCoursesView()
        {
            InitializeComponent();

            DataContext = new MyCoursesViewModel();
        }

        private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as ListBoxItem).IsSelected = true;
            // Leaving Handled false lets the press continue to the item's inner controls after the
            // selection is set.
            e.Handled = false;
        }
    }
}
