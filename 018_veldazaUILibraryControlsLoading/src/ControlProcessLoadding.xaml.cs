using System.Windows;
using System.Windows.Controls;

namespace veldaza.UILibrary.Controls.Loading
{
    /// <summary>
    /// Lógica de interacción para ControlProcessLoadding.xaml
    /// </summary>
    public partial class ControlProcessLoadding : UserControl
    {
        public ControlProcessLoadding()
        {
            // Loads the XAML; pathProcess and its ContainerAngle rotation stay null until this
            // returns.
            InitializeComponent();
        }
    }
}
