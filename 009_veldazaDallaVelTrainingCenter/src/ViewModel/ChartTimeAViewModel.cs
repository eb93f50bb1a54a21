/*
 * Builds the time-control bar chart from a batch of training record items. The constructor
 * subscribes to the default MVVM Light messenger under the "InitChartData" token, which the
 * operation and tool chart view models also use, so one message feeds each of them. InitChartData
 * parses each record's RadarMap JSON and collects the TimeControl evaluated items. It averages
 * their Count per name and publishes the names to Labels and the averages to Values. It then sets
 * the marker position, the tooltip and axis formatters, and a width that grows with the number of
 * bars. Only task type 1 is charted; other types leave every property as it was.
 */
using GalaSoft.MvvmLight;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using LiveCharts;
using LiveCharts.Defaults;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 时间控制图形模块
    /// </summary>
    public class ChartTimeAViewModel : ViewModelBase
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
        /// 标签（数据的名称）
        /// </summary>
        private IList<string> labels;

        /// <summary>
        /// 数据
        /// </summary>
        private ChartValues<ObservableValue> values;

        /// <summary>
        /// 图形宽度
        /// </summary>
        private double chartWidth;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ChartTimeAViewModel()
        {
            /// <summary>
            /// 接收初始化图形通知
            /// </summary>
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "InitChartData", InitChartData);
        }

        /// <summary>
        /// 数据ToolTip
        /// </summary>
        public Func<ChartPoint, string> LabelPoint { get; set; }

        /// <summary>
        /// 文本
        /// </summary>
        public IList<string> Labels
        {
            get
            {
                return labels;
            }
            set
            {
                labels = value;
                RaisePropertyChanged(() => Labels);
            }
        }


        /// <summary>
        /// x坐标设置
        /// </summary>
        public Func<double, string> Formatter { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public ChartValues<ObservableValue> Values
        {
            get
            {
                return values;
            }

            set
            {
                // ChartValues is an observable collection, so items added after this assignment
                // still reach the bound chart.
                values = value;
                RaisePropertyChanged(() => Values);
            }
        }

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


                // A payload that is not a List<RecordItemModel>, or is null, ends the handler at
                // the check below.
                List<RecordItemModel> ItemResults = obj as List<RecordItemModel>;

                if (ItemResults == null || ItemResults.Count == 0)
                {
                    return;
                }

                // Only the first record's task type is checked, and it decides the handling of the
                // whole batch.
                int taskType = ItemResults.FirstOrDefault().TaskType;

                // The chain flattens the EvaluativeItemList of every record's TimeControl section
                // into one lazy sequence. A record whose RadarMap or TimeControl is missing makes
                // the enumeration throw, and the catch block logs it.
                var allTimeList = ItemResults.Select(x => JsonConvert.DeserializeObject<RadarMap>(x.RadarMap.ToString())).Select(x => x.TimeControl).SelectMany(x => x.EvaluativeItemList);
                //任务类型（0标准化成图 1专业理论评估）
                IEnumerable<RadarEvaluativeItem> list;
                if (taskType == 1)
                {
                    // Items are grouped by name, and the mean of their Count becomes the bar
                    // value. Convert.ToInt32 rounds it to the nearest integer, with halves going
                    // to the even neighbour: counts 12 and 15 average 13.5 and become 14.
                    list = allTimeList.GroupBy(x => new { Name = x.Name })
                        .Select(g => new RadarEvaluativeItem
                        {
                            Name = g.Key.Name,
                            Count = Convert.ToInt32(g.Average(m => m.Count))
                        });
                }
                else
                {
                    // Task type 0 and any other value return here, so the previous chart data
                    // stays as it was.
                    return;
                }


                // The marker is reset before the new data is filled in; YPointer is moved to the
                // real average at the end.
                XPointer = -5;
                YPointer = 0;
                Labels = new List<string>();
                Values = new ChartValues<ObservableValue>();
                // The grouped query runs here and again for the average below, so the JSON is
                // parsed twice per message.
                foreach (var item in list)
                {
                    Labels.Add(item.Name);
                    Values.Add(new ObservableValue(item.Count));
                }

                //数据格式设置
                LabelPoint = p => p.Y + "s";
                // (long)value truncates toward zero, so an axis value of 12.9 is labelled 12s.
                // Tooltips print the raw Y value with the same suffix.
                Formatter = value => ((long)value) + "s";

                // The marker height is the average of the already rounded bar values, rounded
                // again: bars 14 and 21 give 17.5, which becomes 18.
                YPointer = Convert.ToInt32(list.Average(x => x.Count));



                // Each bar gets 60 units of width, so eight labels give a width of 480.
                ChartWidth = Labels.Count * 60;
            }
            catch (Exception ex)
            {
                // Errors are only logged, and properties set before the failure keep their new
                // values.
                logger.Error("时间控制解析错误：" + ex.Message);
            }

        }
    }
}
