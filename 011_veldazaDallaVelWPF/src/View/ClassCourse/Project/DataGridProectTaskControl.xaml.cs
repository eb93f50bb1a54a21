/*
 * A DataGrid whose columns and layout come from its XAML; the code only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// DataGridProectTaskControl.xaml 的交互逻辑
    /// </summary>
    public partial class DataGridProectTaskControl : DataGrid
    {
        public DataGridProectTaskControl()
        {
            InitializeComponent();
        }
    }
}
