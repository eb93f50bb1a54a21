/*
 * Defines a plain window whose content comes entirely from its XAML, and the constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace veldaza.DallaVel.WPF.View.ResourceLibrary
{
    /// <summary>
    /// ResourceToolTip.xaml 的交互逻辑
    /// </summary>
    public partial class ResourceToolTip : Window
    {
        public ResourceToolTip()
        {
            InitializeComponent();
        }
    }
}
