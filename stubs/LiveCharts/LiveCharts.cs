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

        /// <summary>
        /// The number a series value stands for: an ObservableValue's Value, the Y that the mapper
        /// registered for the value's type gives (Charting.For), or the value itself.
        /// </summary>
        public static double ValueOf(object value)
        {
            ObservableValue observable = value as ObservableValue;
            if (observable != null)
                return observable.Value;
            Configurations.IPointMapper mapper = value == null ? null : Charting.MapperOf(value.GetType());
            return mapper != null ? mapper.YOf(value) : Convert.ToDouble(value);
        }

        /// <summary>The position of a series value: the X of its type's mapper, or its index.</summary>
        public static double XOf(object value, int index)
        {
            Configurations.IPointMapper mapper = value == null ? null : Charting.MapperOf(value.GetType());
            return mapper != null ? mapper.XOf(value, index) : index;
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

    public enum SeriesOrientation { Horizontal, Vertical, All }

    /// <summary>The mappers that charts use for values of a type (For), for every chart.</summary>
    public static class Charting
    {
        private static readonly System.Collections.Generic.Dictionary<Type, Configurations.IPointMapper> mappers = new System.Collections.Generic.Dictionary<Type, Configurations.IPointMapper>();

        public static void For<T>(object config, SeriesOrientation orientation = SeriesOrientation.All)
        {
            lock (mappers)
                mappers[typeof(T)] = (Configurations.IPointMapper)config;
        }

        internal static Configurations.IPointMapper MapperOf(Type type)
        {
            lock (mappers)
                return mappers.TryGetValue(type, out Configurations.IPointMapper mapper) ? mapper : null;
        }
    }
}

namespace LiveCharts.Configurations
{
    public interface IPointMapper
    {
        double XOf(object value, int index);

        double YOf(object value);
    }

    /// <summary>Says how a value of T gives its point: X from the value and its index, Y from the value.</summary>
    public class CartesianMapper<T> : IPointMapper
    {
        private Func<T, int, double> x;
        private Func<T, double> y;

        public CartesianMapper<T> X(Func<T, int, double> mapper)
        {
            x = mapper;
            return this;
        }

        public CartesianMapper<T> Y(Func<T, double> mapper)
        {
            y = mapper;
            return this;
        }

        double IPointMapper.XOf(object value, int index)
        {
            return x == null ? index : x((T)value, index);
        }

        double IPointMapper.YOf(object value)
        {
            return y == null ? 0 : y((T)value);
        }
    }

    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>()
        {
            return new CartesianMapper<T>();
        }
    }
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
