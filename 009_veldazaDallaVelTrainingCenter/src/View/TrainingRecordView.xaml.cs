/*
 * Shows a training record grid bound to TrainingRecordViewModel. A button inside a row toggles
 * that row's details section. On load, a striped gradient background the size of the control is
 * inserted behind the content once.
 */
using GalaSoft.MvvmLight;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// TrainingRecordView.xaml 的交互逻辑
    /// </summary>
    public partial class TrainingRecordView : UserControl
    {
        public TrainingRecordView()
        {
            InitializeComponent();
            this.Loaded += TrainingRecordView_Loaded;
            DataContext = new TrainingRecordViewModel();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The click source may be an element nested inside the button, so the code climbs
                // the visual tree to the DataGridRow that contains it.
                DependencyObject parent = (DependencyObject)e.OriginalSource;
                while (parent != null && !(parent is DataGridRow))
                    parent = VisualTreeHelper.GetParent(parent);
                // Reaching null means the button is not inside a row, so nothing is toggled.
                if (parent != null && parent is DataGridRow)
                {
                    DataGridRow item = (DataGridRow)parent;
                    // Toggling lets each row open and close its own details independently of the
                    // others.
                    if (item.DetailsVisibility == Visibility.Collapsed)
                        item.DetailsVisibility = Visibility.Visible;
                    else
                        item.DetailsVisibility = Visibility.Collapsed;
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Returns early when the first child is already the "gb" grid, so the background is
        /// inserted only once. This assumes grid has at least one child.
        /// </summary>
        private void LoadGridBackground()
        {
            if (grid.Children[0].Uid == "gb")
                return;
            //背景
            //渐进的背景1
            var linear1 = new LinearGradientBrush()
            {
                StartPoint = new Point(1, 0),
                EndPoint = new Point(1, 1),
                GradientStops = new GradientStopCollection() {
                                      new GradientStop() { Color = Color.FromRgb(255, 255, 255), Offset = 0.0 },
                                      new GradientStop() { Color = Color.FromRgb(248, 248, 248), Offset = 1.0 }}
            };
            double width = this.ActualWidth;
            double height = this.ActualHeight;
            Grid g = new Grid();
            g.Uid = "gb";
            // This view spaces the stripes 8 units apart, so an ActualHeight of 400 gives 50 lines
            // at y = 0, 8, …, 392.
            for (int y = 0; y < height; y += 8)
            {
                var line = new Line()
                {
                    StrokeEndLineCap = PenLineCap.Round,
                    StrokeThickness = 2,
                    Stroke = linear1,
                    X1 = 0,
                    X2 = width,
                    Y1 = y,
                    Y2 = y,
                };
                g.Children.Add(line);
            }
            grid.Children.Insert(0, g);
        }
        private void TrainingRecordView_Loaded(object sender, RoutedEventArgs e)
        {
            LoadGridBackground();
        }
    }
}
