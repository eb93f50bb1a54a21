/*
 * Splash window that, once loaded, moves to the top-left corner and stretches to the primary
 * screen's full width and height.
 */
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter
{
    /// <summary>
    /// SplashView.xaml 的交互逻辑
    /// </summary>
    public partial class SplashView : Window
    {
        public SplashView()
        {
            this.InitializeComponent();
            this.Loaded += this.SplashView_Loaded;
        }

        private void SplashView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left = 0;
            this.Top = 0;
            this.Width = SystemParameters.PrimaryScreenWidth;
            this.Height = SystemParameters.PrimaryScreenHeight;
        }
    }
}
