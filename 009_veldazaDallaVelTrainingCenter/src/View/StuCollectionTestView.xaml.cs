/*
 * Shows a student's test statistics chart and swaps it for a task detail panel when a chart point
 * is clicked. StuChoiceTestCollection does the switching: 1 shows courseView, and any other value
 * shows taskView, which gets one StuCollectionTaskView(false) on first use. The same method
 * answers ints sent under "StuChoiceTestCollection" while the control is loaded. A striped
 * gradient background is added behind the content on load.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// Interaction logic for StuCollectionTestView.xaml
    /// </summary>
    public partial class StuCollectionTestView : UserControl
    {
        public StuCollectionTestView()
        {
            InitializeComponent();
            DataContext = new StuCollectionTestViewModel();
            Loaded += (sender, e) =>
            {
                // Each load registers, and the Unloaded handler removes every registration for
                // this control, so handlers do not pile up across reloads.
                Messenger.Default.Register<int>(this, "StuChoiceTestCollection", StuChoiceTestCollection);
                LoadGridBackground();
                StuChoiceTestCollection(1);
            };
            Unloaded += (sender, e) =>
            {
                Messenger.Default.Unregister(this);
            };
        }
        #region PrivateFunction
        private void StuChoiceTestCollection(int obj)
        {
            if (obj == 1)
            {
                courseView.Visibility = Visibility.Visible;
                taskView.Visibility = Visibility.Collapsed;
            }
            else
            {
                courseView.Visibility = Visibility.Collapsed;
                taskView.Visibility = Visibility.Visible;
                if (taskView.Children.Count == 0)
                {
                    // Created once and kept; the false argument distinguishes this from the exam
                    // view's task panel.
                    taskView.Children.Add(new StuCollectionTaskView(false));
                }
            }
        }

        #endregion

        #region Interface
        private void CartesianChart_DataClick(object sender, LiveCharts.ChartPoint p)
        {
            StuChoiceTestCollection(2);
            // The point's X is used as an index into CourseCollection, so a click on the third
            // column (X = 2) sends CourseCollection[2] under "StuControlCollection".
            int x = Convert.ToInt32(p.X);
            ResultCourseModel cmodel = (this.DataContext as StuCollectionTestViewModel).CourseCollection[x];
            Messenger.Default.Send<ResultCourseModel>(cmodel,"StuControlCollection");
        }

        private void LoadGridBackground()
        {
            // If the first child already carries the "gb" Uid, the background exists and nothing
            // is added. This assumes grid has at least one child.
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
            // Draws one line every 4 units down the control's ActualHeight, each spanning its full
            // ActualWidth as measured at load.
            for (int y = 0; y < height; y += 4)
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
        #endregion
    }
}
