/*
 * Turns each change of the slider's value into a ThicknessChanged event that carries the new
 * value.
 */
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.Use
{
    /// <summary>
    /// EraserDisk.xaml 的交互逻辑
    /// </summary>
    public partial class EraserDisk : UserControl
    {
        public delegate void ThicknessChangedEventHandler(double thickness);
        public event ThicknessChangedEventHandler ThicknessChanged;
        public void OnThicknessChanged(double thickness)
        {
            if (ThicknessChanged != null)
            {
                ThicknessChanged(thickness);
            }
        }

        public EraserDisk()
        {
            InitializeComponent();
        }

        private void sliderFrequency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's new value is passed on unchanged, so the thickness uses the slider's
            // own units and range.
            OnThicknessChanged(e.NewValue);
        }
    }
}
