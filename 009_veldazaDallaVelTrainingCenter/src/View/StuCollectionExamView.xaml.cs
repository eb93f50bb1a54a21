/*
 * Shows a student's exam statistics chart and swaps it for a task detail panel when a chart point
 * is clicked. All switching goes through StuChoiceExamCollection: 1 shows courseView, and any
 * other value shows taskView, which holds a single StuCollectionTaskView(true) created on first
 * use. While the control is loaded, other code can switch panels by sending an int under the
 * "StuChoiceExamCollection" token. A striped gradient background sized to the control is inserted
 * behind the content once.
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
    /// Interaction logic for StuCollectionExamView.xaml
    /// </summary>
    public partial class StuCollectionExamView : UserControl
    {
        public StuCollectionExamView()
        {
            InitializeComponent();
            // Two Loaded handlers are attached and run in this order. The second one's
            // LoadGridBackground call finds the "gb" grid already inserted and returns early, so
            // the background is drawn once.
            Loaded += StuCollectionExamView_Loaded;
            DataContext = new StuCollectionExamViewModel();
            Loaded += (sender, e) =>
            {
                // Registered on every load and removed by Unregister(this) on unload, so reloading
                // the control does not stack handlers.
                Messenger.Default.Register<int>(this, "StuChoiceExamCollection", StuChoiceExamCollection);
                LoadGridBackground();
                StuChoiceExamCollection(1);
            };
            Unloaded += (sender, e) =>
            {
                Messenger.Default.Unregister(this);
            };
        }
        #region PrivateFunction
        private void StuChoiceExamCollection(int obj)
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
                // The task view is built on the first switch and reused afterwards.
                if (taskView.Children.Count == 0)
                {
                    taskView.Children.Add(new StuCollectionTaskView(true));
                }
            }
        }
        #endregion

        #region Interface
        private void StuCollectionExamView_Loaded(object sender, RoutedEventArgs e)
        {
            LoadGridBackground();
            StuChoiceExamCollection(1);
        }
        private void LoadGridBackground()
        {
            // The "gb" Uid marks the grid this method inserts at index 0, which makes a repeat
            // call a no-op. The check assumes grid already has at least one child.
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
            // Draws one 2-unit line every 4 units of height, so an ActualHeight of 400 gives 100
            // lines at y = 0, 4, …, 396. The size is read only here, so the stripes do not follow
            // later resizes.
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

        private void CartesianChart_DataClick(object sender, LiveCharts.ChartPoint p)
        {
            StuChoiceExamCollection(2);
            // The clicked point's X is used directly as the index into CourseCollection. The
            // course is broadcast under "StuControlCollection" after the task view has been shown
            // and, if needed, created.
            int x = Convert.ToInt32(p.X);
            ResultCourseModel cmodel = (this.DataContext as StuCollectionExamViewModel).CourseCollection[x];
            Messenger.Default.Send<ResultCourseModel>(cmodel, "StuControlCollection");
        }
        #endregion
    }
}
