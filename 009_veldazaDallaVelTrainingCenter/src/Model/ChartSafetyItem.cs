/*
 * Bindable entry for one legend row of a chart: name, completion percent and brush. Each setter
 * stores its value and raises a change even when the value is the same. Unlike the chart models,
 * setting Percent here derives nothing, so Brush must be assigned separately.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    public class ChartSafetyItem:ObservableObject
    {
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
            }
        }
    }
}
