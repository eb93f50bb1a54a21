/*
 * Holds the display state for one circular progress chart and turns a completion percent into
 * drawing data for binding. Setting Percent is what fills the derived values: it raises its own
 * change, then picks Brush, sets the outer end point PointX/PointY and IsLargeArc, and rebuilds
 * Figures as path markup for an arc in a 200 by 200 area. The other setters just store their value
 * and raise a change, even when the value is unchanged.
 */
using GalaSoft.MvvmLight;
using System;
using System.Windows.Media;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    public class ChartOperationModel : ObservableObject
    {
        // 路径
        private string figures = "M 100,2 A 96,96 0 1 0 46,15";
        /// <summary>
        /// 背景
        /// </summary>
        private Brush brush;
        public Brush Brush
        {
            get { return this.brush; }
            set
            {
                this.brush = value;
                RaisePropertyChanged(() => this.Brush);
            }
        }

        /// <summary>
        /// 图形
        /// </summary>
        public string Figures
        {
            get { return this.figures; }
            set
            {
                this.figures = value;
                RaisePropertyChanged(() => this.Figures);
            }
        }

        /// <summary>
        /// 大弧
        /// </summary>
        private bool isLargeArc;
        public bool IsLargeArc
        {
            get { return this.isLargeArc; }
            set
            {
                this.isLargeArc = value;
                RaisePropertyChanged(() => this.IsLargeArc);
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        private string name;
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                RaisePropertyChanged(() => this.Name);
            }
        }

        /// <summary>
        /// 完成度
        /// </summary>
        private double percent;
        /// <summary>
        /// Listeners see the Percent change before Brush, the points and Figures are updated,
        /// because those setters run after it.
        /// </summary>
        public double Percent
        {
            get { return this.percent; }
            set
            {
                this.percent = value;
                RaisePropertyChanged(() => this.Percent);

                // Picks one of six colors by 20-point band. For 30, (int)30/20 = 1 gives the
                // second color, and 100 gives 5, the last. Values of 120 or more, or -20 or less,
                // fall to default and leave Brush unchanged.
                switch ((int)this.Percent / 20)
                {
                    case 0:
                        this.Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6666"));
                        break;
                    case 1:
                        this.Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FD9206"));
                        break;
                    case 2:
                        this.Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EDC10A"));
                        break;
                    case 3:
                        this.Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#44D7BE"));
                        break;
                    case 4:
                        this.Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3BC666"));
                        break;
                    case 5:
                        this.Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5C6BFF"));
                        break;
                    default:
                        break;
                }

                // Maps percent to degrees clockwise from the top, where -90 puts zero at 12
                // o'clock because y grows downward. Subtracting 0.001 keeps 100 from landing
                // exactly on the start point, where an arc with equal ends draws nothing. For 75
                // the angle is about 179.996 degrees.
                var angle = 360 * (this.Percent - 0.001) / 100 - 90;
                // Outer end point on a radius-100 circle centred at (100,100); for 75 it is about
                // (0,100).
                this.PointX = 100 + 100 * Math.Cos(angle * Math.PI / 180);
                this.PointY = 100 + 100 * Math.Sin(angle * Math.PI / 180);
                // True once the sweep passes half a circle, matching the large-arc flag written
                // into Figures.
                this.IsLargeArc = this.Percent > 50 ? true : false;
                // End point on the radius-85 circle the arc is drawn on; for 75 it is about
                // (15,100).
                var point2x = 100 + 85 * Math.Cos(angle * Math.PI / 180);
                var point2y = 100 + 85 * Math.Sin(angle * Math.PI / 180);

                // The arc starts at the top of the radius-85 circle (100,15), and sweep flag 1
                // draws it clockwise. Invariant culture keeps a dot as the decimal separator, so
                // the comma between coordinates is not misread.
                this.Figures = "M 100,15 A 85,85 0 " + (this.Percent > 50 ? 1 : 0) + " 1 " + point2x.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + point2y.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// 结束位置X
        /// </summary>
        private double pointX;
        /// <summary>
        /// Only the Percent setter writes this, but it raises a change on every assignment.
        /// </summary>
        public double PointX
        {
            get { return this.pointX; }
            set
            {
                this.pointX = value;
                RaisePropertyChanged(() => this.PointX);
            }
        }

        /// <summary>
        /// 结束位置Y
        /// </summary>
        private double pointY;
        public double PointY
        {
            get { return this.pointY; }
            set
            {
                this.pointY = value;
                RaisePropertyChanged(() => this.PointY);
            }
        }
    }
}
