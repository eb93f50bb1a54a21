/*
 * Code-behind for the test counterpart of the exam collection control. It swaps between a course
 * chart and a task panel on int messages sent under MessengerMsg.ChoiceTestCollection, subscribing
 * on Loaded and unsubscribing entirely on Unloaded. A column click moves to the task panel and
 * broadcasts the clicked course item under "ControlCollection". Its lazily built
 * CollectionTaskView gets false. Striped backgrounds are added once behind the pass and average
 * chart areas.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using LiveCharts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// CollectionTestView.xaml 的交互逻辑
    /// </summary>
    public partial class CollectionTestView : UserControl
    {
        public CollectionTestView()
        {
            InitializeComponent();
            // Each control owns its own view model, and the click handler indexes this model's
            // CourseCollection.
            this.DataContext = new CollectionTestViewModel();
            this.Loaded += (sender, e) =>
            {
                // A repeated Loaded does not stack handlers, because the Unloaded handler removes
                // all of this control's registrations first.
                Messenger.Default.Register<int>(this, MessengerMsg.ChoiceTestCollection, ChoiceTestCollection);
                LoadGridBackground();
            };
            this.Unloaded += (sender, e) =>
            {
                Messenger.Default.Unregister(this);
            };
        }

        /// <summary>Opens the analysis of the clicked column's task: p.X indexes CourseCollection.</summary>
        private void CartesianChart_DataClick(object sender, ChartPoint p)
        {
            ChoiceTestCollection(2);
            // The X value is cast to int and used directly as the list index, so it must lie
            // within CourseCollection.
            Messenger.Default.Send((DataContext as CollectionTestViewModel).CourseCollection[(int)p.X], "ControlCollection");
        }

        private void ChoiceTestCollection(int obj)
        {
            // Only 1 returns to the course chart; any other number opens the task panel.
            if (obj == 1)
            {
                this.courseView.Visibility = Visibility.Visible;
                this.taskView.Visibility = Visibility.Hidden;
            }
            else
            {
                this.courseView.Visibility = Visibility.Hidden;
                this.taskView.Visibility = Visibility.Visible;
                // The child is created once; later switches only change visibility.
                if (this.taskView.Children.Count == 0)
                {
                    this.taskView.Children.Add(new CollectionTaskView(false));
                }
            }
        }

        private void LoadGridBackground()
        {
            // The guard assumes both panels already have a first child and recognises earlier
            // stripes by Uid "gb".
            if (passView.Children[0].Uid == "gb" || averageView.Children[0].Uid == "gb")
            {
                return;
            }

            LinearGradientBrush gb = new LinearGradientBrush();
            gb.StartPoint = new Point(1, 0);
            gb.EndPoint = new Point(1, 1);
            gb.GradientStops = new GradientStopCollection() { new GradientStop(Color.FromRgb(255, 255, 255), 0),
                                                              new GradientStop(Color.FromRgb(248, 248, 248), 1) };

            double width = this.ActualWidth;
            double height = this.ActualHeight;
            Grid _passView = new Grid();
            _passView.Uid = "gb";
            // Lines are 4 units apart and 2 thick, spanning ActualWidth as measured at load; a
            // height of 10 yields lines at 0, 4 and 8.
            for (int i = 0; i < height; i += 4)
            {
                Line l = new Line();
                l.StrokeEndLineCap = PenLineCap.Round;
                l.StrokeThickness = 2;
                l.Stroke = gb;

                l.X1 = 0;
                l.X2 = width;
                l.Y1 = l.Y2 = i;

                _passView.Children.Add(l);

            }

            // A separate Grid for the second panel, since one element cannot be placed in two
            // parents.
            Grid _aView = new Grid();
            _aView.Uid = "gb";
            for (int i = 0; i < height; i += 4)
            {
                Line l = new Line();
                l.StrokeEndLineCap = PenLineCap.Round;
                l.StrokeThickness = 2;
                l.Stroke = gb;

                l.X1 = 0;
                l.X2 = width;
                l.Y1 = l.Y2 = i;

                _aView.Children.Add(l);

            }

            // Index 0 keeps the stripes behind the charts.
            this.passView.Children.Insert(0, _passView);
            this.averageView.Children.Insert(0, _aView);
        }
    }
}
