using System.Windows;
using System.Windows.Controls;

namespace veldaza.UILibrary.Controls.Loading
{
    /// <summary>
    /// Lógica de interacción para ConttrolAngleLoading.xaml
    /// </summary>
    public partial class ConttrolAngleLoading : UserControl
    {
        public ConttrolAngleLoading()
        {
            // Builds the XAML tree; Container and its ContainerAngle rotation are null before this
            // call.
            InitializeComponent();
        }
    }
}
