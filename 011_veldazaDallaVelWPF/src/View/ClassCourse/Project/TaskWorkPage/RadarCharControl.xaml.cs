/*
 * Draws a radar chart from a list of RadarCognitionModel items on canvases built in code. Setting
 * RadarDataList to a non-empty list triggers Initialize, which clears the previous drawing, sizes
 * the chart to the smaller of Width and Height, and divides the full circle evenly among the
 * items. It then draws five nested background polygons, axis lines and item labels, and finally
 * one translucent data polygon with a marker per item. The outer ring's vertices are kept in
 * listPoint between the background and axis steps, and every shape except the labels lives in the
 * reused ChartCanvas.
 */
using veldaza.DallaVel.WPF.Model.QuestionBank;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// RadarCharControl.xaml 的交互逻辑
    /// </summary>
    public partial class RadarCharControl : UserControl,IDisposable
    {
        public static readonly DependencyProperty RadarDataListProperty = DependencyProperty.Register("RadarDataList", typeof(List<RadarCognitionModel>), typeof(RadarCharControl),
            new PropertyMetadata(null, new PropertyChangedCallback((d, e) =>
            {
                // Null or empty lists never reach Initialize, so whatever chart was drawn last
                // stays on screen.
                if (e.NewValue == e.OldValue)
                    return;
                if(e.NewValue != null)
                {
                    if ((e.NewValue as List<RadarCognitionModel>).Count > 0)
                    {
                        var self = d as RadarCharControl;
                        self.Initialize();
                    }
                }
            })));

        public List<RadarCognitionModel> RadarDataList
        {
            get { return (List<RadarCognitionModel>)GetValue(RadarDataListProperty); }
            set { SetValue(RadarDataListProperty, value); }
        }
        /// <summary>
        /// Only a default; Initialize replaces it with the item count before any drawing.
        /// </summary>
        int dataCount { get; set; } = 6;
        private double oneAngle { get; set; }
        private double userControlSize { get; set; }
        /// <summary>
        /// Reused for every redraw; Initialize clears its children instead of creating a new
        /// canvas.
        /// </summary>
        public Canvas ChartCanvas = new Canvas();
        private Brush color = Brushes.Gray;
        public RadarCharControl()
        {
            InitializeComponent();
            Loaded += RadarCharControl_Loaded;
            Unloaded += RadarCharControl_Unloaded;
        }

        /// <summary>
        /// Clearing returns RadarDataList to its null default; the change callback then skips
        /// drawing, and assigning a list again later triggers a fresh draw.
        /// </summary>
        public void Dispose()
        {
            ClearValue(RadarDataListProperty);
        }

        private void RadarCharControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        private void RadarCharControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void Initialize()
        {
            CanvasPanel.Children.Clear();
            ChartCanvas.Children.Clear();
            listPoint.Clear();
            // Uses the explicit Width and Height, not the laid-out size, and takes the smaller so
            // the chart is square; e.g. 300 by 200 gives 200.
            userControlSize = Width > Height ? Height : Width;
            dataCount = RadarDataList.Count();
            // For example, 6 items give 60° between neighbouring axes.
            oneAngle = 360.0 / dataCount;
            SetCanvasAndBackground(5);
            SetDataRadar();
        }
        /// <summary>
        /// Draws maxIndex polygons, outermost first, each shrunk by r/maxIndex; the fill alternates
        /// white and light grey, and each smaller polygon is painted over the previous one, which
        /// produces the banded rings.
        /// </summary>
        private void SetCanvasAndBackground(int maxIndex)
        {
            double r = userControlSize / 2.0;
            for (int i = 0; i < maxIndex; i++)
            {
                // With size 200 and maxIndex 5, r is 100; ring i=1 has inset w=20 and radius 80,
                // so its centre w+dataR stays at 100 like every other ring.
                double w = r / maxIndex * i;
                double dataR = r - w;
                Polygon polygon = new Polygon()
                {
                    Fill = i % 2 == 0 ? Brushes.White : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F0F2F5")),
                    Stroke = color,
                    StrokeThickness = 1
                };
                for (int j = 0; j < dataCount; j++)
                {
                    // Adding 90° puts the first vertex straight up; because y subtracts the sine,
                    // larger angles move anticlockwise on screen.
                    double arcdegree = oneAngle * j + 90.0;
                    double radian = (arcdegree / 360.0) * 2 * Math.PI;
                    double x = w + dataR + (dataR) * Math.Cos(radian);
                    double y = w + dataR - (dataR) * Math.Sin(radian);
                    Point point = new Point()
                    {
                        X = x,
                        Y = y
                    };
                    // Only the outermost ring's vertices are kept; SteLineTo is their only reader.
                    if (i == 0)
                        listPoint.Add(point);
                    polygon.Points.Add(point);
                }
                ChartCanvas.Children.Add(polygon);
            }
            CanvasPanel.Children.Add(ChartCanvas);
            SteLineTo();
            SetTitle();
        }
        List<Point> listPoint = new List<Point>();
        private void SteLineTo()
        {
            if (listPoint.Count() % 2 == 0)
            {
                int half = listPoint.Count() / 2;
                for (int i = 0; i < listPoint.Count; i++)
                {
                    if (i < half)
                    {
                        Path path = new Path()
                        {
                            Stroke = color,
                            StrokeThickness = 1
                        };
                        StreamGeometry streamGeometry = new StreamGeometry();
                        streamGeometry.FillRule = FillRule.Nonzero;
                        using (StreamGeometryContext sgc = streamGeometry.Open())
                        {
                            sgc.BeginFigure(listPoint[i], true, true);
                            sgc.LineTo(listPoint[i + half], true, true);
                        }
                        // Freezing makes the finished geometry unmodifiable before it is handed to
                        // the Path.
                        streamGeometry.Freeze();
                        path.Data = streamGeometry;
                        ChartCanvas.Children.Add(path);
                    }
                }
            }
        }
        /// <summary>
        /// Labels sit on a circle 20 px beyond the outer ring and are added to CanvasPanel, not
        /// ChartCanvas.
        /// </summary>
        private void SetTitle()
        {
            int index = 0;
            foreach (var item in RadarDataList)
            {
                TextBlock textBlock = new TextBlock();
                textBlock.Text = item.Cognition.ToString();
                double arcdegree = oneAngle * index + 90.0;
                double radian = (arcdegree / 360.0) * 2 * Math.PI;
                double r = userControlSize / 2.0 + 20;
                // Here the centre is r itself, half the size plus 20; with size 200 the top
                // label's anchor is (120, 1) after the sine nudge, and the 30 px shift moves it to
                // (90, -29).
                double x = r + (r) * Math.Cos(radian);
                double y = r - (r) * Math.Sin(radian);
                y += Math.Sin(radian);
                Canvas.SetLeft(textBlock, x - 30);
                Canvas.SetTop(textBlock, y - 30);
                CanvasPanel.Children.Add(textBlock);
                index++;
            }
        }
        private void SetDataRadar()
        {
            // Each point lies rate*r from the centre, so a rate of 1 reaches the outer ring; e.g.
            // size 200 and rate 0.5 put the point 50 px out.
            double r = userControlSize / 2.0;
            int dataCircleSize = 8;
            int half = dataCircleSize / 2;
            int index = 0;
            SolidColorBrush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0d51e0"));
            Polygon polygon = new Polygon()
            {
                Fill = brush,
                Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007acc")),
                Opacity=0.5,
                StrokeThickness = 1
            };
            polygon.Cursor = Cursors.Hand;
            string toolTip = "";
            foreach (var item in RadarDataList)
            {
                double arcdegree = oneAngle * index + 90.0;
                double radian = (arcdegree / 360.0) * 2 * Math.PI;
                double dataR = item.rate*r;
                double x = userControlSize / 2.0 + dataR * Math.Cos(radian);
                double y = userControlSize / 2.0 - dataR * Math.Sin(radian);
                Point point = new Point()
                {
                    X = x,
                    Y = y
                };
                polygon.Points.Add(point);
                // The polygon is added to ChartCanvas once, with the first item, so it sits under
                // every marker added afterwards; later points still extend it because its Points
                // collection keeps updating the drawn shape.
                if (index == 0)
                {
                    // The polygon's tooltip gathers one line per item with its accuracy as a
                    // percentage; the first item starts the text and the rest are appended on new
                    // lines.
                    toolTip = string.Format("{0}  正确率：{1}%", item.Cognition, item.rate * 100);
                    ChartCanvas.Children.Add(polygon);
                }
                else
                {
                    toolTip += string.Format("\n{0}  正确率：{1}%", item.Cognition, item.rate * 100);
                }
                Ellipse ellipse = new Ellipse()
                {
                    Width = dataCircleSize,
                    Height = dataCircleSize,
                    Fill = Brushes.Transparent,
                    Stroke = brush,
                    StrokeThickness = 1
                };
                // Offsetting by half the 8 px marker size centres each circle on its data point.
                Canvas.SetLeft(ellipse, x - half);
                Canvas.SetTop(ellipse, y - half);
                ellipse.Cursor = Cursors.Hand;
                ellipse.ToolTip = string.Format("题目数：{0}\n正确率:{1}%", item.Count, item.rate*100);
                ChartCanvas.Children.Add(ellipse);
                index++;
            }
            polygon.ToolTip = toolTip;
        }
    }
}
