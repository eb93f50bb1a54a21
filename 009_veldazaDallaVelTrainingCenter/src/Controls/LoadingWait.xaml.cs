/*
 * A loading indicator whose DisplayName dependency property is shown in the display TextBlock.
 */
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.Controls
{
    /// <summary>
    /// LoadingWait.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingWait : UserControl
    {
        public static readonly DependencyProperty DisplayNameProperty =
           DependencyProperty.Register("DisplayName", typeof(string), typeof(LoadingWait));

        public LoadingWait()
        {
            this.InitializeComponent();
            // The binding to the control itself is set after InitializeComponent, once display
            // exists, so the text follows later DisplayName changes. The default is null, so the
            // text starts empty.
            var binding = new System.Windows.Data.Binding("DisplayName") { Source = this };
            display.SetBinding(TextBlock.TextProperty, binding);
        }

        public string DisplayName
        {
            get { return (string)this.GetValue(DisplayNameProperty); }
            set { this.SetValue(DisplayNameProperty, value); }
        }
    }
}
