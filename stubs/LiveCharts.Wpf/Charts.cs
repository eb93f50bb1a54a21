// Stands in for LiveCharts.Wpf (not served): plain charts. PieChart draws its slices in proportion.
// CartesianChart draws its series (columns
// or a line) over the labels of its X axis, writes each value beside its point (through the series'
// LabelPoint), and reports a click as the nearest point (DataClick). Series and axes are declared in
// XAML inside the chart and bind to the chart's DataContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    /// <summary>The colours of the series, in order.</summary>
    public class ColorsCollection : List<Color>
    {
    }

    /// <summary>A series of values drawn by the chart that holds it.</summary>
    public abstract class Series : FrameworkElement, ISeriesView
    {
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
            "Values", typeof(IEnumerable), typeof(Series), new PropertyMetadata(null, (d, e) => ((Series)d).OnValuesChanged(e)));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(Series), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty LabelPointProperty = DependencyProperty.Register(
            "LabelPoint", typeof(Func<ChartPoint, string>), typeof(Series), new PropertyMetadata(null, Redraw));

        public IEnumerable Values
        {
            get { return (IEnumerable)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Func<ChartPoint, string> LabelPoint
        {
            get { return (Func<ChartPoint, string>)GetValue(LabelPointProperty); }
            set { SetValue(LabelPointProperty, value); }
        }

        /// <summary>The chart that draws this series.</summary>
        internal CartesianChart Chart { get; set; }

        /// <summary>The values as points: X the index, Y the value.</summary>
        internal List<ChartPoint> Points()
        {
            return (Values ?? new object[0]).Cast<object>().Select((v, i) => new ChartPoint { X = ChartPoint.XOf(v, i), Y = ChartPoint.ValueOf(v) }).ToList();
        }

        internal static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Series)d).Chart?.InvalidateVisual();
        }

        private void OnValuesChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged old)
                old.CollectionChanged -= OnCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged added)
                added.CollectionChanged += OnCollectionChanged;
            Chart?.InvalidateVisual();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Chart?.InvalidateVisual();
        }
    }

    /// <summary>Values drawn as columns.</summary>
    public class ColumnSeries : Series
    {
    }

    /// <summary>Values drawn as a line through their points.</summary>
    public class LineSeries : Series
    {
    }

    /// <summary>One slice of a pie chart, as large as the sum of its values; DataLabels writes the value on it.</summary>
    public class PieSeries : Series
    {
        public static readonly DependencyProperty DataLabelsProperty = DependencyProperty.Register(
            "DataLabels", typeof(bool), typeof(PieSeries), new PropertyMetadata(false, Redraw));

        public bool DataLabels
        {
            get { return (bool)GetValue(DataLabelsProperty); }
            set { SetValue(DataLabelsProperty, value); }
        }
    }

    /// <summary>A pie of its series: each PieSeries a slice in proportion to its values, with the titles as a legend.</summary>
    public class PieChart : Control
    {
        private static readonly Color[] Colors = { Color.FromRgb(33, 149, 242), Color.FromRgb(243, 67, 54), Color.FromRgb(254, 192, 7), Color.FromRgb(76, 175, 80), Color.FromRgb(156, 39, 176), Color.FromRgb(0, 150, 136) };

        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
            "Series", typeof(SeriesCollection), typeof(PieChart), new PropertyMetadata(null, OnSeriesChanged));

        public PieChart()
        {
            MinHeight = 120;
        }

        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        private static void OnSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PieChart)d;
            if (e.OldValue is INotifyCollectionChanged old)
                old.CollectionChanged -= chart.OnCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged added)
                added.CollectionChanged += chart.OnCollectionChanged;
            chart.InvalidateVisual();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            List<PieSeries> slices = Series == null ? new List<PieSeries>() : Series.OfType<PieSeries>().ToList();
            double[] values = slices.Select(s => s.Points().Sum(p => Math.Max(0, p.Y))).ToArray();
            double total = values.Sum();
            double radius = Math.Min(ActualWidth * 0.6, ActualHeight) / 2 - 4;
            if (total <= 0 || radius <= 0)
                return;
            var center = new Point(radius + 4, ActualHeight / 2);
            double angle = -Math.PI / 2;
            for (int i = 0; i < slices.Count; i++)
            {
                var brush = new SolidColorBrush(Colors[i % Colors.Length]);
                double sweep = values[i] / total * 2 * Math.PI;
                Point from = new Point(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle));
                Point to = new Point(center.X + radius * Math.Cos(angle + sweep), center.Y + radius * Math.Sin(angle + sweep));
                var figure = new PathFigure { StartPoint = center, IsClosed = true };
                figure.Segments.Add(new LineSegment(from, true));
                figure.Segments.Add(new ArcSegment(to, new Size(radius, radius), 0, sweep > Math.PI, SweepDirection.Clockwise, true));
                if (values[i] >= total)
                    dc.DrawEllipse(brush, null, center, radius, radius);
                else
                    dc.DrawGeometry(brush, null, new PathGeometry(new[] { figure }));
                // The titles are always drawn as a legend beside the pie, unlike LiveCharts, which
                // shows no legend until LegendLocation is set.
                var text = new FormattedText((slices[i].Title ?? "") + (slices[i].DataLabels ? " " + values[i].ToString("0.##") : ""), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Microsoft YaHei"), 11, brush);
                dc.DrawText(text, new Point(center.X + radius + 12, 4 + i * 16));
                angle += sweep;
            }
        }
    }

    /// <summary>An axis: the labels of the X positions, or the format of the values.</summary>
    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty LabelsProperty = DependencyProperty.Register(
            "Labels", typeof(IList<string>), typeof(Axis), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty LabelFormatterProperty = DependencyProperty.Register(
            "LabelFormatter", typeof(Func<double, string>), typeof(Axis), new PropertyMetadata(null, Redraw));

        public IList<string> Labels
        {
            get { return (IList<string>)GetValue(LabelsProperty); }
            set { SetValue(LabelsProperty, value); }
        }

        public Func<double, string> LabelFormatter
        {
            get { return (Func<double, string>)GetValue(LabelFormatterProperty); }
            set { SetValue(LabelFormatterProperty, value); }
        }

        internal CartesianChart Chart { get; set; }

        private static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Axis)d).Chart?.InvalidateVisual();
        }
    }

    public class AxesCollection : ObservableCollection<Axis>
    {
    }

    /// <summary>A chart of series over an X axis of positions 0, 1, 2 ... and a Y axis of values from 0.</summary>
    public class CartesianChart : Control
    {
        private const double Left = 48, Bottom = 28, Top = 20;
        private static readonly Color[] DefaultColors = { Color.FromRgb(33, 149, 242), Color.FromRgb(243, 67, 54), Color.FromRgb(254, 192, 7) };

        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
            "Series", typeof(SeriesCollection), typeof(CartesianChart), new PropertyMetadata(null, (d, e) => ((CartesianChart)d).Adopt(e)));
        public static readonly DependencyProperty AxisXProperty = DependencyProperty.Register(
            "AxisX", typeof(AxesCollection), typeof(CartesianChart), new PropertyMetadata(null, (d, e) => ((CartesianChart)d).Adopt(e)));
        public static readonly DependencyProperty AxisYProperty = DependencyProperty.Register(
            "AxisY", typeof(AxesCollection), typeof(CartesianChart), new PropertyMetadata(null, (d, e) => ((CartesianChart)d).Adopt(e)));
        public static readonly DependencyProperty SeriesColorsProperty = DependencyProperty.Register(
            "SeriesColors", typeof(ColorsCollection), typeof(CartesianChart), new PropertyMetadata(null, (d, e) => ((CartesianChart)d).InvalidateVisual()));

        private readonly List<FrameworkElement> parts = new List<FrameworkElement>();

        public CartesianChart()
        {
            Series = new SeriesCollection();
            AxisX = new AxesCollection();
            AxisY = new AxesCollection();
            MinHeight = 120;
        }

        public event DataClickHandler DataClick;

        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public AxesCollection AxisX
        {
            get { return (AxesCollection)GetValue(AxisXProperty); }
            set { SetValue(AxisXProperty, value); }
        }

        public AxesCollection AxisY
        {
            get { return (AxesCollection)GetValue(AxisYProperty); }
            set { SetValue(AxisYProperty, value); }
        }

        public ColorsCollection SeriesColors
        {
            get { return (ColorsCollection)GetValue(SeriesColorsProperty); }
            set { SetValue(SeriesColorsProperty, value); }
        }

        protected override IEnumerator LogicalChildren => parts.GetEnumerator();

        /// <summary>Series and axes become the chart's logical children, so their bindings see its DataContext.</summary>
        private void Adopt(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged old)
            {
                old.CollectionChanged -= OnPartsChanged;
                foreach (object part in (IEnumerable)old)
                    Release(part);
            }
            if (e.NewValue is INotifyCollectionChanged added)
            {
                added.CollectionChanged += OnPartsChanged;
                foreach (object part in (IEnumerable)added)
                    Take(part);
            }
            InvalidateVisual();
        }

        private void OnPartsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (object part in e.OldItems ?? new object[0])
                Release(part);
            foreach (object part in e.NewItems ?? new object[0])
                Take(part);
            InvalidateVisual();
        }

        private void Take(object part)
        {
            if (part is Series series)
                series.Chart = this;
            if (part is Axis axis)
                axis.Chart = this;
            if (part is FrameworkElement element && element.Parent == null)
            {
                parts.Add(element);
                AddLogicalChild(element);
            }
        }

        private void Release(object part)
        {
            if (part is FrameworkElement element && parts.Remove(element))
                RemoveLogicalChild(element);
        }

        private List<Series> Drawn()
        {
            return Series == null ? new List<Series>() : Series.OfType<Series>().ToList();
        }

        private double MaxValue(List<Series> series)
        {
            double max = series.SelectMany(s => s.Points()).Select(p => p.Y).DefaultIfEmpty(0).Max();
            return max > 0 ? max : 1;
        }

        private int Positions(List<Series> series)
        {
            return Math.Max(1, series.Select(s => s.Points().Count).DefaultIfEmpty(0).Max());
        }

        private FormattedText Text(string text, Brush brush)
        {
            return new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Microsoft YaHei"), 11, brush);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            double width = ActualWidth - Left, height = ActualHeight - Bottom - Top;
            if (width <= 0 || height <= 0)
                return;
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            List<Series> series = Drawn();
            double max = MaxValue(series);
            int positions = Positions(series);
            double band = width / positions;
            var axisPen = new Pen(Brushes.Gray, 1);
            dc.DrawLine(axisPen, new Point(Left, Top), new Point(Left, Top + height));
            dc.DrawLine(axisPen, new Point(Left, Top + height), new Point(Left + width, Top + height));

            // Only the top and the bottom of the Y axis are labelled through LabelFormatter,
            // unlike LiveCharts, which labels a run of separators along the axis.
            Func<double, string> format = AxisY?.FirstOrDefault()?.LabelFormatter ?? (v => v.ToString("0.##"));
            dc.DrawText(Text(format(max), Brushes.Gray), new Point(2, Top - 6));
            dc.DrawText(Text(format(0), Brushes.Gray), new Point(2, Top + height - 6));
            IList<string> labels = AxisX?.FirstOrDefault()?.Labels;
            for (int i = 0; labels != null && i < Math.Min(labels.Count, positions); i++)
                dc.DrawText(Text(labels[i], Brushes.Black), new Point(Left + band * i + 2, Top + height + 4));

            List<Series> columns = series.OfType<ColumnSeries>().Cast<Series>().ToList();
            for (int s = 0; s < series.Count; s++)
            {
                Color color = SeriesColors != null && SeriesColors.Count > 0 ? SeriesColors[s % SeriesColors.Count] : DefaultColors[s % DefaultColors.Length];
                var brush = new SolidColorBrush(color);
                List<ChartPoint> points = series[s].Points();
                Point? last = null;
                foreach (ChartPoint point in points)
                {
                    // Values below zero are drawn at zero, and the Y axis always runs from 0 to
                    // the largest value, unlike LiveCharts, which fits the axis to the range of
                    // the data and draws negative values below zero.
                    double y = Top + height - Math.Max(0, point.Y) / max * height;
                    Point at;
                    if (series[s] is ColumnSeries)
                    {
                        double columnWidth = band * 0.8 / columns.Count;
                        double x = Left + band * point.X + band * 0.1 + columnWidth * columns.IndexOf(series[s]);
                        dc.DrawRectangle(brush, null, new Rect(x, y, columnWidth, Top + height - y));
                        at = new Point(x, y - 14);
                    }
                    else
                    {
                        var center = new Point(Left + band * (point.X + 0.5), y);
                        if (last != null)
                            dc.DrawLine(new Pen(brush, 2), last.Value, center);
                        dc.DrawEllipse(brush, null, center, 3, 3);
                        last = center;
                        at = new Point(center.X + 4, y - 14);
                    }
                    // Every point gets its value written beside it, unlike LiveCharts, which
                    // writes a point's label only when the series' DataLabels is set.
                    string text = series[s].LabelPoint != null ? series[s].LabelPoint(point) : point.Y.ToString("0.##");
                    dc.DrawText(Text(text, brush), at);
                }
            }
        }

        /// <summary>A click reports the point of the first series at the clicked position.</summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            List<Series> series = Drawn();
            double width = ActualWidth - Left;
            if (series.Count == 0 || width <= 0)
                return;
            // A click anywhere in a position's band reports the first series' point at that
            // position, unlike LiveCharts, which raises DataClick only for a click on a point's
            // own shape and reports the point of the series that was clicked.
            int index = (int)((e.GetPosition(this).X - Left) / (width / Positions(series)));
            ChartPoint point = series[0].Points().FirstOrDefault(p => (int)p.X == index);
            if (point != null)
                DataClick?.Invoke(this, point);
        }
    }
}
