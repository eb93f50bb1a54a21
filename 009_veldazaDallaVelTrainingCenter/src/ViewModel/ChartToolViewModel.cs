/*
 * Builds the tool-use bar chart from a batch of training record items. Like the other chart view
 * models, it subscribes to the "InitChartData" token on the default MVVM Light messenger.
 * InitChartData then receives the List<RecordItemModel> sent there and parses each record's
 * RadarMap JSON, taking its ToolUse section. It groups evaluated entries by name and turns each
 * group into the percentage of entries marked standard. Labels and ChartValues are filled in step,
 * so bar i carries label i. It then sets percent formatters, places the marker at the average
 * RadarValue of the sections as a percentage, and sizes the chart at 60 per bar.
 */
using GalaSoft.MvvmLight;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using LiveCharts;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 工具使用模块
    /// </summary>
    public class ChartToolViewModel : ViewModelBase
    {
        /// <summary>
        /// 日志
        /// </summary>
        private Logger logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// 标识的x坐标
        /// </summary>
        private double _xPointer = 0;

        /// <summary>
        /// 标识的y坐标
        /// </summary>
        private double _yPointer = 0;

        /// <summary>
        /// 数据
        /// </summary>
        private ChartValues<int> chartValues;

        /// <summary>
        /// 图形宽度
        /// </summary>
        private double chartWidth;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ChartToolViewModel()
        {
            /// <summary>
            /// 接收初始化图形通知
            /// </summary>
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "InitChartData", InitChartData);
        }

        /// <summary>
        /// 数据
        /// </summary>
        public ChartValues<int> ChartValues
        {
            get
            {
                return chartValues;
            }

            set
            {
                chartValues = value;
                // Assigning a new instance raises the change once. InitChartData adds to it
                // afterwards, relying on the collection's own notifications.
                RaisePropertyChanged(() => ChartValues);
            }
        }
        /// <summary>
        /// 数据ToolTip
        /// </summary>
        public Func<ChartPoint, string> LabelPoint { get; set; }

        /// <summary>
        /// 文本
        /// </summary>
        public IList<string> Labels { get; set; }

        /// <summary>
        /// 百分比
        /// </summary>
        public Func<double, string> PercentFormatter { get; set; }

        /// <summary>
        /// 数据集合
        /// </summary>
        public SeriesCollection SeriesCollection { get; set; }

        /// <summary>
        /// 标识的x坐标
        /// </summary>
        public double XPointer
        {
            get { return _xPointer; }
            set
            {
                _xPointer = value;
                RaisePropertyChanged("XPointer");
            }
        }

        /// <summary>
        /// 标识的y坐标
        /// </summary>
        public double YPointer
        {
            get { return _yPointer; }
            set
            {
                _yPointer = value;
                RaisePropertyChanged("YPointer");
            }
        }


        public double ChartWidth
        {
            get { return chartWidth; }
            set
            {
                chartWidth = value;
                RaisePropertyChanged("ChartWidth");
            }
        }

        /// <summary>
        /// 初始化图形数据
        /// </summary>
        private void InitChartData(object obj)
        {
            try
            {
                // Any payload other than a non-empty List<RecordItemModel> makes the handler
                // return with all chart properties unchanged.
                List<RecordItemModel> ItemResults = obj as List<RecordItemModel>;

                if (ItemResults == null || ItemResults.Count == 0)
                {
                    return;
                }

                // The first record's task type decides the scoring path for the whole batch.
                int taskType = ItemResults.FirstOrDefault().TaskType;

                // The ToolUse sections themselves are kept here, not flattened, because their
                // RadarValue feeds the marker below as well as the grouping.
                var radarMapList = ItemResults.Select(x => JsonConvert.DeserializeObject<RadarMap>(x.RadarMap.ToString())).Select(x => x.ToolUse);
                //任务类型（0标准化成图 1专业理论评估）
                IEnumerable<RadarEvaluativeItem> list;
                if (taskType == 1)
                {
                    // Task type 1 scores top-level evaluated items. Each group's value is the mean
                    // of 100 for a standard entry and 0 otherwise, so one standard entry out of
                    // four gives 25.
                    list = radarMapList
                        .SelectMany(x => x.EvaluativeItemList).GroupBy(x => new { Name = x.Name })
                        .Select(g => new RadarEvaluativeItem
                        {
                            Name = g.Key.Name,
                            Count = Convert.ToInt32(g.Average(m => m.IsStandard ? 100 : 0))
                        });
                }
                else
                {
                    // Any other task type scores the Details under every evaluated item, using the
                    // same rule. A name that appears in several records is pooled into a single
                    // bar.
                    list = radarMapList
                        .SelectMany(x => x.EvaluativeItemList)
                        .SelectMany(x => x.Details)
                        .GroupBy(x => new { Name = x.Name })
                        .Select(g => new RadarEvaluativeItem
                        {
                            Name = g.Key.Name,
                            Count = Convert.ToInt32(g.Average(m => m.IsStandard ? 100 : 0))
                        });
                }

                // The marker is reset before filling; YPointer gets its real value after the bars
                // are built.
                XPointer = -5;
                YPointer = 0;
                // Labels is an auto-property with no change notification, so its change is
                // raised by hand once the list has been filled.
                Labels = new List<string>();
                ChartValues = new ChartValues<int>();
                // Labels and ChartValues are filled in the same pass, which keeps each name at the
                // same index as its percentage.
                foreach (var item in list)
                {
                    Labels.Add(item.Name);
                    ChartValues.Add(item.Count);
                }
                RaisePropertyChanged("Labels");

                //数据格式设置
                LabelPoint = p => p.Y + "%";
                // Axis values are truncated toward zero before the percent sign, so 66.7 is
                // labelled 66%. Tooltips print the raw Y value.
                PercentFormatter = value => ((long)value) + "%";


                // The marker uses each ToolUse section's RadarValue scaled by 100, not the bar
                // values: RadarValue 0.8 and 0.6 put it at 70. The query is enumerated again here,
                // so the JSON is parsed once more.
                YPointer = radarMapList.Average(x => x.RadarValue * 100);

                // Sixty units per label, so five tools give a width of 300.
                ChartWidth = Labels.Count * 60;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and values assigned before the failure stay.
                logger.Error("工具使用解析错误：" + ex.Message);
            }

        }
    }
}
