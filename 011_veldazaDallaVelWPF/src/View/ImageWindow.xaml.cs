using System;
using System.Windows.Media.Imaging;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View
{
    /// <summary>A picture (a web address or a local file) shown large, fitted to the window.</summary>
    public partial class ImageWindow : CustomerWindow
    {
        public ImageWindow(string url)
        {
            InitializeComponent();
            image.Source = new BitmapImage(new Uri(url, UriKind.RelativeOrAbsolute));
        }
    }
}
