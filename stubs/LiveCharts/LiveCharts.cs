// Stands in for LiveCharts' core (not served): the values a chart series holds, the point a chart
// reports, and the collection of series. A plain stand-in: LiveCharts.Wpf's chart draws them.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using LiveCharts.Defaults;

namespace LiveCharts
{
    /// <summary>The values of one series, in order; a change is shown at once.</summary>
    public class ChartValues<T> : ObservableCollection<T>
    {
    }

    /// <summary>One value of a series as the chart places it: X is its index, Y its value.</summary>
    public class ChartPoint
    {
        public double X { get; set; }
        public double Y { get; set; }

        /// <summary>The number a series value stands for: an ObservableValue's Value, or the value itself.</summary>
        public static double ValueOf(object value)
        {
            ObservableValue observable = value as ObservableValue;
            return observable != null ? observable.Value : Convert.ToDouble(value);
        }
    }

    /// <summary>A series as a chart reads it.</summary>
    public interface ISeriesView
    {
        IEnumerable Values { get; }
        string Title { get; }
        Func<ChartPoint, string> LabelPoint { get; }
    }

    public class SeriesCollection : ObservableCollection<ISeriesView>
    {
    }

    public delegate void DataClickHandler(object sender, ChartPoint chartPoint);
}

namespace LiveCharts.Defaults
{
    /// <summary>A value whose changes are reported.</summary>
    public class ObservableValue : System.ComponentModel.INotifyPropertyChanged
    {
        private double value;

        public ObservableValue(double value)
        {
            this.value = value;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public double Value
        {
            get { return value; }
            set
            {
                this.value = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Value"));
            }
        }
    }
}
