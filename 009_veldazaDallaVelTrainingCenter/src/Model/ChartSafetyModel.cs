/*
 * Holds the display state for a circular chart with a legend and turns a completion percent into
 * path markup for binding. Setting Percent raises its change, then picks Brush by 20-point band
 * and rebuilds Figures as a clockwise arc on a radius-85 circle centred at (100,100). Unlike
 * ChartOperationModel, it exposes no end point or large-arc property. Items carries the legend
 * entries.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    public class ChartSafetyModel : ObservableObject
    {
        /// <summary>
        /// Path markup shown until Percent is first set.
        /// </summary>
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
        /// 图例
        /// </summary>
        private List<ChartSafetyItem> items;
        /// <summary>
        /// Only replacing the whole list raises a change; List&lt;T&gt; sends no notice when
        /// entries are added or removed.
        /// </summary>
        public List<ChartSafetyItem> Items
        {
            get { return this.items; }
            set
            {
                this.items = value;
                RaisePropertyChanged(() => this.Items);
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
        public double Percent
        {
            get { return this.percent; }
            set
            {
                this.percent = value;
                RaisePropertyChanged(() => this.Percent);

                // Band index comes from the field: 45 gives 45/20 = 2, the third color. Values of
                // 120 or more, and -20 or less, fall to default and keep the previous Brush.
                switch ((int)percent / 20)
                {
                    case 0:
                        Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6666"));
                        break;
                    case 1:
                        Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FD9206"));
                        break;
                    case 2:
                        Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EDC10A"));
                        break;
                    case 3:
                        Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#44D7BE"));
                        break;
                    case 4:
                        Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3BC666"));
                        break;
                    case 5:
                        Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5C6BFF"));
                        break;
                    default:
                        break;
                }

                // The offset here is 0.01, so 100 gives 269.964 degrees and the arc ends at about
                // (99.95,15). That is a hair left of the start point (100,15), so the ends never
                // coincide and the arc still draws.
                var angle = 360 * (Percent - 0.01) / 100 - 90;
                var point2x = 100 + 85 * Math.Cos(angle * Math.PI / 180); //这是弧形终点的X坐标
                var point2y = 100 + 85 * Math.Sin(angle * Math.PI / 180); //这是弧形终点的Y坐标
                // The large-arc flag switches above 50, so 50 itself draws a half circle with the
                // flag at 0; sweep flag 1 draws clockwise.
                this.Figures = "M 100,15 A 85,85 0 " + ((Percent > 50) ? 1 : 0) + " 1 " + point2x.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + point2y.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
