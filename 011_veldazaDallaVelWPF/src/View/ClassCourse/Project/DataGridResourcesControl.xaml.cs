/*
 * A DataGrid with a select-all checkbox that selects or clears every row of the named grid, plus
 * row toggle buttons that open a context menu for their row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// DataGridResourcesControl.xaml 的交互逻辑
    /// </summary>
    public partial class DataGridResourcesControl : DataGrid
    {
        public DataGridResourcesControl()
        {
            InitializeComponent();
        }

        private void AllCheck_Checked(object sender, RoutedEventArgs e)
        {
            this.dataGrid.SelectAll();
        }

        private void AllCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            this.dataGrid.UnselectAll();
        }

        /// <summary>
        /// The menu gets the button's DataContext because a ContextMenu does not inherit it from
        /// its owner.
        /// </summary>
        private void toggle_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            tb.ContextMenu.DataContext = tb.DataContext;
            tb.ContextMenu.IsOpen = true;
        }
    }
}
