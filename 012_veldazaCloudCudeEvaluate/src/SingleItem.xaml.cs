/*
 * Code-behind for a user control whose layout and content come entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// SingleItem.xaml 的交互逻辑
    /// </summary>
    public partial class SingleItem : UserControl
    {
        public SingleItem()
        {
            InitializeComponent();
        }
    }
}
