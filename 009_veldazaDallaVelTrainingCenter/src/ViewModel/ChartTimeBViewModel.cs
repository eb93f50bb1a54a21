/*
 * Builds a time chart with one bar per training record, taken from the list sent under the
 * "InitChartData" token. Each bar is the record's OperateTime divided by 60, labelled with the
 * record's Name, and YPointer marks the average across records in the same unit. Each non-empty
 * message replaces Labels and Values with new collections.
 */
using GalaSoft.MvvmLight;
using LiveCharts;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LiveCharts.Defaults;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NLog;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class ChartTimeBViewModel : ViewModelBase
    {
        public Func<ChartPoint, string> LabelPoint { get; set; }
        public IList<string> Labels { get { return labels; } set { labels = value; RaisePropertyChanged(() => Labels); } }
        public Func<double, string> Formatter { get; set; }
        public ChartValues<ObservableValue> Values { get { return values; } set { values = value; RaisePropertyChanged(() => Values); } }
        public double XPointer { get { return _xPointer; } set { _xPointer = value; RaisePropertyChanged("XPointer"); } }
        public double YPointer { get { return _yPointer; } set { _yPointer = value; RaisePropertyChanged("YPointer"); } }
        public double ChartWidth { get { return chartWidth; } set { chartWidth = value; RaisePropertyChanged("ChartWidth"); } }

        private double _xPointer, _yPointer;
        private IList<string> labels;
        private ChartValues<ObservableValue> values;
        private double chartWidth;
        Logger logger = LogManager.GetCurrentClassLogger();
        public ChartTimeBViewModel()
        {
            // The token is shared with the other chart view models, so one record list fills every
            // chart.
            Messenger.Default.Register<Object>(this, "InitChartData", InitChartData);           
        }

        void InitChartData(Object obj)
        {
            try
            {
                var list = obj as List<RecordItemModel>;
                // An empty or differently typed message leaves the chart as it was.
                if (list == null || list.Count == 0)
                    return;

                Labels = new List<string>();
                Values = new ChartValues<ObservableValue> { };
                foreach (var item in list)
                {
                    Labels.Add(item.Name);
                    // Bars follow record order, and labels and values stay index-aligned.
                    Values.Add(new ObservableValue(item.OperateTime / 60));

                }
                XPointer = -5;
                YPointer = 0;
                LabelPoint = p => p.Y + "min";
                // Axis values are truncated by the long cast, e.g. 2.9 is shown as "2min".
                Formatter = value => ((long)value) + "min";
                // Averages the raw times before dividing, then rounds, e.g. times 90 and 150
                // average 120, giving 2.
                YPointer = Convert.ToInt32(list.Average(x => x.OperateTime) / 60);
                // 60 units per bar, e.g. 4 records give a width of 240.
                ChartWidth = Labels.Count * 60;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; properties set before the failure keep
                // their new values.
                logger.Error("时间控制解析错误：" + ex.Message);
            }
        }

    }
}
