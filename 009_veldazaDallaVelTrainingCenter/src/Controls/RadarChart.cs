/*
 * Draws a radar chart by hand in OnRender: ArgModelList gives the axes and ChartItems the
 * polygons, both read afresh at each render. Setting either property redraws the chart, but
 * changing the items of a list already set does not, so view models send "RadarChartLoaded" after
 * filling them. At maps an axis and a 0–100 value to a point, and Polygon joins points into a
 * closed shape used for both the grid rings and the series.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;

namespace veldaza.DallaVel.TrainingCenter.Controls
{
    /// <summary>
    /// 雷达图的维度: an axis of the chart; one that no record has is drawn disabled.
    /// </summary>
    public class ArgumentModel
    {
        public string Name { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    /// <summary>
    /// 雷达图的数值: the value of a series on one axis, from 0 to 100.
    /// </summary>
    public class ChartData
    {
        public double Data { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    /// <summary>
    /// 雷达图的系列: one polygon, its values in the order of the axes.
    /// </summary>
    public class ChartItem
    {
        public Brush Color { get; set; }
        public string Name { get; set; }
        public Visibility Visibility { get; set; }
        public List<ChartData> DataList { get; set; }
    }

    /// <summary>
    /// 雷达图: the axes of ArgModelList around a centre, rings at every 20, and a polygon for
    /// each visible item of ChartItems. The view models fill their lists and then send
    /// "RadarChartLoaded" with themselves; the chart whose DataContext sent it is drawn again.
    /// </summary>
    public class RadarChart : Control
    {
        public static readonly DependencyProperty ArgModelListProperty = DependencyProperty.Register(
            "ArgModelList", typeof(List<ArgumentModel>), typeof(RadarChart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ChartItemsProperty = DependencyProperty.Register(
            "ChartItems", typeof(List<ChartItem>), typeof(RadarChart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public RadarChart()
        {
            MinHeight = 200;
            // Registered on Loaded and dropped on Unloaded, so only loaded charts listen; a chart
            // redraws only when the sender is its own DataContext, so other view models' messages
            // leave it alone.
            Loaded += (s, e) => Messenger.Default.Register<object>(this, "RadarChartLoaded", sender =>
            {
                if (sender == DataContext)
                    InvalidateVisual();
            });
            Unloaded += (s, e) => Messenger.Default.Unregister(this);
        }

        public List<ArgumentModel> ArgModelList
        {
            get { return (List<ArgumentModel>)GetValue(ArgModelListProperty); }
            set { SetValue(ArgModelListProperty, value); }
        }

        public List<ChartItem> ChartItems
        {
            get { return (List<ChartItem>)GetValue(ChartItemsProperty); }
            set { SetValue(ChartItemsProperty, value); }
        }

        private Point At(Point center, double radius, int axis, int axes, double value)
        {
            // Axis 0 points straight up and the axes go clockwise, since WPF's y grows downward;
            // with 4 axes, axis 1 has angle 0 and points right.
            double angle = 2 * Math.PI * axis / axes - Math.PI / 2;
            // Values are clamped to 0–100: with radius 100, value 50 gives r 50 and 150 gives r
            // 100, so no point leaves the outer ring.
            double r = radius * Math.Max(0, Math.Min(100, value)) / 100;
            return new Point(center.X + r * Math.Cos(angle), center.Y + r * Math.Sin(angle));
        }

        private static StreamGeometry Polygon(IList<Point> points)
        {
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // The figure is closed and filled; points[0] needs a non-empty list, which
                // OnRender's check for at least three axes ensures.
                context.BeginFigure(points[0], true, true);
                context.PolyLineTo(points.Skip(1).ToList(), true, false);
            }
            return geometry;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            List<ArgumentModel> axes = ArgModelList;
            if (axes == null || axes.Count < 3)
                return;
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            // 30 is kept free on each side for the labels: a 200 by 200 control gets radius 70,
            // and one 60 or less across draws nothing.
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - 30;
            if (radius <= 0)
                return;
            var grid = new Pen(Brushes.LightGray, 1);
            // Five grid rings, at 20, 40, 60, 80 and 100.
            for (int ring = 20; ring <= 100; ring += 20)
                dc.DrawGeometry(null, grid, Polygon(axes.Select((a, i) => At(center, radius, i, axes.Count, ring)).ToList()));
            for (int i = 0; i < axes.Count; i++)
            {
                Point end = At(center, radius, i, axes.Count, 100);
                dc.DrawLine(grid, center, end);
                var text = new FormattedText(axes[i].Name ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Microsoft YaHei"), 12,
                    axes[i].IsEnabled ? Brushes.Black : Brushes.LightGray);
                // The label is centred on the axis end and pushed a further 15% of the axis length
                // outward, into the margin.
                dc.DrawText(text, new Point(end.X - text.Width / 2 + (end.X - center.X) * 0.15, end.Y - text.Height / 2 + (end.Y - center.Y) * 0.15));
            }
            // A visible item whose DataList count differs from the axis count is skipped rather
            // than drawn against the wrong axes.
            foreach (ChartItem item in (ChartItems ?? new List<ChartItem>()).Where(c => c.Visibility == Visibility.Visible && c.DataList != null && c.DataList.Count == axes.Count))
            {
                Brush stroke = item.Color ?? Brushes.SteelBlue;
                // The fill is a clone so its 30% opacity doesn't touch the stroke brush; the
                // shared Brushes values are frozen and can't be changed in place.
                Brush fill = stroke.Clone();
                fill.Opacity = 0.3;
                // A disabled value is drawn at 0, that is at the centre.
                dc.DrawGeometry(fill, new Pen(stroke, 2), Polygon(item.DataList.Select((d, i) => At(center, radius, i, axes.Count, d.IsEnabled ? d.Data : 0)).ToList()));
            }
        }
    }
}
