using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;

namespace veldaza.DallaVel.Use
{
    /// <summary>
    /// 笔盘：笔的颜色、荧光笔颜色、粗细和笔尖；工具按钮发出主窗口的命令
    /// </summary>
    public partial class PenDisk : UserControl
    {
        public delegate void PenColourChangedEventHandler(Color colour);
        public event PenColourChangedEventHandler PenColourChanged;

        public delegate void HiliteColourChangedEventHandler(Color colour);
        public event HiliteColourChangedEventHandler HiliteColourChanged;

        public delegate void ThicknessChangedEventHandler(double thickness);
        public event ThicknessChangedEventHandler ThicknessChanged;

        public delegate void TipChangedEventHandler(StylusTip tip);
        public event TipChangedEventHandler TipChanged;

        public delegate void EraseModeChangedEventHandler(InkCanvasEditingMode mode);
        public event EraseModeChangedEventHandler EraseModeChanged;

        /// <summary>
        /// The pen's colour, shown in the swatch; the colour panel (ColorDick) sets it too.
        /// </summary>
        public Brush PenBrush
        {
            get { return (Brush)GetValue(PenBrushProperty); }
            set { SetValue(PenBrushProperty, value); }
        }

        public static readonly DependencyProperty PenBrushProperty =
            DependencyProperty.Register("PenBrush", typeof(Brush), typeof(PenDisk), new PropertyMetadata(Brushes.Black));

        public PenDisk()
        {
            InitializeComponent();
            // The choices that match the overlay's starting pen and highlighter. Nobody listens yet.
            BlackColour.IsChecked = true;
            YellowColour.IsChecked = true;
            MediumWidth.IsChecked = true;
            RoundTip.IsChecked = true;
        }

        private void PenColourButton_Checked(object sender, RoutedEventArgs e)
        {
            Line line = (sender as RadioButton)?.Content as Line;
            if (line != null)
            {
                PenBrush = line.Stroke;
                PenColourChanged?.Invoke(((SolidColorBrush)line.Stroke).Color);
            }
        }

        private void HiliteColourButton_Checked(object sender, RoutedEventArgs e)
        {
            Line line = (sender as RadioButton)?.Content as Line;
            if (line != null)
                HiliteColourChanged?.Invoke(((SolidColorBrush)line.Stroke).Color);
        }

        private void WidthButton_Checked(object sender, RoutedEventArgs e)
        {
            Line line = (sender as RadioButton)?.Content as Line;
            if (line != null)
                ThicknessChanged?.Invoke(line.StrokeThickness);
        }

        private void TipButton_Checked(object sender, RoutedEventArgs e)
        {
            Shape shape = (sender as RadioButton)?.Content as Shape;
            if (shape != null)
                TipChanged?.Invoke(shape is Rectangle ? StylusTip.Rectangle : StylusTip.Ellipse);
        }
    }
}
