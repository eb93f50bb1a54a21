using System.Windows;
using System.Windows.Controls;

namespace veldaza.UILibrary.Controls.Loading
{
    /// <summary>
    /// Lógica de interacción para ConttrolArrayLoading.xaml
    /// </summary>
    public partial class ConttrolArrayLoading : UserControl
    {
        public ConttrolArrayLoading()
        {
            // Loads the XAML, whose only content is a single unnamed, empty Grid.
            InitializeComponent();
        }
    }
}
