/*
 * Code-behind for a user control whose constructor only builds the layout declared in its XAML; it
 * adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;


namespace veldaza.DallaVel.WPF.View.CloudTrainingPackage
{
    /// <summary>
    /// CloudTrainingPackageControl.xaml 的交互逻辑
    /// </summary>
    public partial class CloudTrainingPackageControl : UserControl
    {
        public CloudTrainingPackageControl()
        {
            InitializeComponent();
        }
    }
}
