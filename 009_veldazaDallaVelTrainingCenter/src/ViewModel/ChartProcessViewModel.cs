/*
 * Builds the operating-process bar chart from training records sent through the default messenger
 * under the "InitChartData" token. Each record's RadarMap JSON is deserialized. The evaluation
 * items of its operating process are grouped by name into a pass percentage, which fills Labels
 * and ChartValues at matching indexes. The same records also set the average line (YPointer) and
 * the chart width, and each non-empty message replaces the previous labels and values.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using LiveCharts;
using LiveCharts.Wpf;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class ChartProcessViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds one whole-number percentage per entry of Labels, at the same index.
        /// </summary>
        public ChartValues<int> ChartValues { get { return chartValues; } set { chartValues = value; RaisePropertyChanged(() => ChartValues); } }
        public ColorsCollection ColorsCollection { get; set; }
        public Func<ChartPoint, string> LabelPoint { get; set; }
        public IList<string> Labels { get { return labels; } set { labels = value; RaisePropertyChanged(() => Labels); } }
        public Func<double, string> PercentFormatter { get; set; }
        public SeriesCollection SeriesCollection { get; set; }
        public double XPointer { get { return _xPointer; } set { _xPointer = value; RaisePropertyChanged("XPointer"); } }
        public double YPointer { get { return _yPointer; } set { _yPointer = value; RaisePropertyChanged("YPointer"); } }
        public double ChartWidth { get { return chartWidth; } set { chartWidth = value; RaisePropertyChanged("ChartWidth"); } }

        private double _xPointer, _yPointer;
        private ChartValues<int> chartValues;
        private IList<string> labels;
        private double chartWidth;

        Logger logger = LogManager.GetCurrentClassLogger();

        public ChartProcessViewModel()
        {
            // Every view model registered with this token gets the same message, so one record
            // list drives all the charts at once.
            Messenger.Default.Register<Object>(this, "InitChartData", InitChartData);
        }

        void InitChartData(Object obj)
        {
            try
            {
                var list = obj as List<RecordItemModel>;
                // An empty or differently typed message leaves the current chart unchanged.
                if (list == null || list.Count == 0)
                    return;
                // Only the first record's TaskType is read, and it picks the grouping for the
                // whole list.
                var access = list.FirstOrDefault().TaskType;
                // This query is deferred, so the JSON is deserialized again each time it is
                // enumerated, here once by the foreach below and once for YPointer.
                var First = list.Select(x => JsonConvert.DeserializeObject<RadarMap>(x.RadarMap.ToString())).Select(x => x.OperatingProcess);
                IEnumerable<RadarEvaluativeItem> Second;
                if (access == 1)
                {
                    // TaskType 1 scores top-level items: averaging 100 for each standard entry and
                    // 0 for the others gives the share that passed, e.g. three "A" entries with
                    // two standard give 66.67, rounded by Convert.ToInt32 to 67.
                    Second = First.SelectMany(x => x.EvaluativeItemList).GroupBy(x => new { x.Name }).Select(g =>
                     new RadarEvaluativeItem()
                     {
                         Name = g.Key.Name,
                         Count = Convert.ToInt32(g.Average(m => m.IsStandard ? 100 : 0))
                     });
                }
                else
                {
                    // Other task types score the sub-items (Details) of every item instead,
                    // grouped by their own names.
                    Second = First.SelectMany(x => x.EvaluativeItemList).SelectMany(x => x.Details).GroupBy(x => new { x.Name }).Select(g =>
                    new RadarEvaluativeItem()
                    {
                        Name = g.Key.Name,
                        Count = Convert.ToInt32(g.Average(m => m.IsStandard ? 100 : 0))
                    });
                }
                // YPointer is set to 0 first and receives its real value at the end of the method.
                XPointer = -5;
                YPointer = 0;
                Labels = new List<string>();
                // New collections are assigned before they are filled, so bindings are told about
                // the replacement first and then see items added to it.
                ChartValues = new ChartValues<int> { };
                foreach (var item in Second)
                {
                    Labels.Add(item.Name);
                    ChartValues.Add(item.Count);
                }
                LabelPoint = p => p.Y + "%";
                // The cast to long truncates axis values, e.g. 66.7 is shown as "66%".
                PercentFormatter = value => ((long)value) + "%";
                // Each label gets 60 units of width, e.g. 5 names give a width of 300.
                ChartWidth = Labels.Count * 60;
                ColorsCollection = new ColorsCollection()
                {
                    Color.FromRgb(92, 107, 255),
                    Color.FromRgb(55, 0, 0),
                    Color.FromRgb(23,100,248),
                };
                // The average RadarValue as a percentage, e.g. values 0.8 and 0.6 give 70.
                YPointer = First.Average(x => x.RadarValue * 100);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; properties assigned before the failure
                // keep their new values.
                logger.Error("作业流程解析错误" + ex.Message);
            }
        }
    }
}
