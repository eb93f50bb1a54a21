/*
 * Builds the data for a five-axis radar chart from training records received over the MVVM Light
 * messenger. A message tagged "InitChartData" triggers InitChartData. It maps each record to a
 * ResultScoreModel and publishes the mean score in AvgScore. When every record has a radar map, it
 * also averages each of five dimensions into one ChartItem series, with a matching ArgModelList of
 * axis labels. Once both lists are built it sends "RadarChartLoaded" with itself as payload, while
 * errors raised during the computation are logged and leave the previous chart in place.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Controls;
using veldaza.DallaVel.TrainingCenter.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// Exposes the axis labels, the mean score and the chart series as bindable properties; each
    /// setter replaces the whole value and raises a change notification.
    /// </summary>
    public class ChartRadarViewModel : ViewModelBase
    {
        /// <summary>
        /// Axis labels, index-aligned with the DataList entries of the single chart series.
        /// </summary>
        private List<ArgumentModel> argModelList;

        private double avgScore;

        private List<ChartItem> chartItems;

        private Logger logger = LogManager.GetCurrentClassLogger();

        public ChartRadarViewModel()
            : base()
        {
            // Only messages sent with the "InitChartData" token and an object-typed payload reach
            // InitChartData; CollectionTaskViewModel sends its record list this way.
            Messenger.Default.Register<object>(this, "InitChartData", new Action<object>(InitChartData));
        }

        public List<ArgumentModel> ArgModelList
        {
            get
            {
                return this.argModelList;
            }
            set
            {
                this.argModelList = value;
                this.RaisePropertyChanged(() => this.ArgModelList);
            }
        }

        public double AvgScore
        {
            get
            {
                return this.avgScore;
            }
            set
            {
                this.avgScore = value;
                this.RaisePropertyChanged(() => this.AvgScore);
            }
        }

        public List<ChartItem> ChartItems
        {
            get
            {
                return this.chartItems;
            }
            set
            {
                this.chartItems = value;
                this.RaisePropertyChanged(() => this.ChartItems);
            }
        }

        /// <summary>
        /// Expects obj to be a List&lt;RecordItemModel&gt;; the cast and the per-record mapping run
        /// before the try block, so only the averaging and chart building are guarded.
        /// </summary>
        private void InitChartData(object obj)
        {
            List<ResultScoreModel> lists = new List<ResultScoreModel>();
            List<RecordItemModel> lists1 = obj as List<RecordItemModel>;
            foreach (RecordItemModel recordItemModel in lists1)
            {
                ResultScoreModel resultScoreModel = ItemMapper.RecordItemModel2ResultScoreModel(recordItemModel);
                lists.Add(resultScoreModel);
            }
            try
            {
                // Average throws InvalidOperationException on an empty list: it is logged below, and
                // the chart is not touched.
                AvgScore = lists.Average<ResultScoreModel>((ResultScoreModel x) => x.Score);
                // AvgScore is already updated here, so a batch where any record lacks a radar map
                // still refreshes the mean score but leaves ArgModelList and ChartItems unchanged
                // and sends no RadarChartLoaded.
                if (lists1.Any<RecordItemModel>((RecordItemModel x) => x.RadarMap == null))
                {
                    return;
                }
                // Each axis average counts a missing dimension as -1 and scales by 100: radar
                // values 0.8 and 0.6 give (80 + 60) / 2 = 70, while 0.5 and a missing one give (50
                // - 100) / 2 = -25.
                double num1 = lists
                    .Where<ResultScoreModel>((ResultScoreModel x) => x.RadarMap != null)
                    .Select<ResultScoreModel, double>((ResultScoreModel x) => (x.RadarMap.ToolUse == null ? -1 : x.RadarMap.ToolUse.RadarValue))
                    .Average<double>((double y) => y * 100);
                double num2 = lists
                    .Where<ResultScoreModel>((ResultScoreModel x) => x.RadarMap != null)
                    .Select<ResultScoreModel, double>((ResultScoreModel x) => (x.RadarMap.OperatingProcess == null ? -1 : x.RadarMap.OperatingProcess.RadarValue))
                    .Average<double>((double y) => y * 100);
                double num3 = lists
                    .Where<ResultScoreModel>((ResultScoreModel x) => x.RadarMap != null)
                    .Select<ResultScoreModel, double>((ResultScoreModel x) => (x.RadarMap.OperationSpecification == null ? -1 : x.RadarMap.OperationSpecification.RadarValue))
                    .Average<double>((double y) => y * 100);
                double num4 = lists
                    .Where<ResultScoreModel>((ResultScoreModel x) => x.RadarMap != null)
                    .Select<ResultScoreModel, double>((ResultScoreModel x) => (x.RadarMap.SafetySpecification == null ? -1 : x.RadarMap.SafetySpecification.RadarValue))
                    .Average<double>((double y) => y * 100);
                double num5 = lists
                    .Where<ResultScoreModel>((ResultScoreModel x) => x.RadarMap != null)
                    .Select<ResultScoreModel, double>((ResultScoreModel x) => (x.RadarMap.TimeControl == null ? -1 : x.RadarMap.TimeControl.RadarValue))
                    .Average<double>((double y) => y * 100);
                // The five labels are added in the same order as num1 to num5, so index i of
                // ArgModelList describes index i of DataList.
                this.ArgModelList = new List<ArgumentModel>();
                this.ArgModelList.Add(new ArgumentModel()
                {
                    Name = "工具使用"
                });
                this.ArgModelList.Add(new ArgumentModel()
                {
                    Name = "作业流程"
                });
                this.ArgModelList.Add(new ArgumentModel()
                {
                    Name = "操作规范"
                });
                this.ArgModelList.Add(new ArgumentModel()
                {
                    Name = "安全规范"
                });
                this.ArgModelList.Add(new ArgumentModel()
                {
                    Name = "时间控制"
                });
                // ChartItems is replaced with a single series whose brush is parsed from a hex
                // color string by BrushConverter.
                this.ChartItems = new List<ChartItem>();
                this.ChartItems.Add(new ChartItem()
                {
                    Color = (Brush)(new BrushConverter()).ConvertFromString("#77DDDD"),
                    Name = "课程组平均分",
                    Visibility = Visibility.Visible,
                    DataList = new List<ChartData>()
                    {
                        new ChartData()
                        {
                            // Each chained assignment sets the flag on both the data point and its
                            // label; an axis is disabled only when its average is exactly -100,
                            // which happens when every record lacks that dimension.
                            Data = num1,
                            IsEnabled = (this.ArgModelList[0].IsEnabled = num1 != -100)
                        },
                        new ChartData()
                        {
                            Data = num2,
                            IsEnabled = (this.ArgModelList[1].IsEnabled = num2 != -100)
                        },
                        new ChartData()
                        {
                            Data = num3,
                            IsEnabled = (this.ArgModelList[2].IsEnabled = num3 != -100)
                        },
                        new ChartData()
                        {
                            Data = num4,
                            IsEnabled = (this.ArgModelList[3].IsEnabled = num4 != -100)
                        },
                        new ChartData()
                        {
                            Data = num5,
                            IsEnabled = (this.ArgModelList[4].IsEnabled = num5 != -100)
                        }
                    }
                });
                // Sent only after ArgModelList and ChartItems are filled, so a listener reacting
                // to "RadarChartLoaded" sees complete data.
                Messenger.Default.Send<object>(this, "RadarChartLoaded");
            }
            catch (Exception exception)
            {
                // Failures inside the try block, including Average on an empty record list, end
                // here with the message logged after a fixed prefix.
                this.logger.Error(string.Concat("雷达图解析错误", exception.Message));
            }

        }
    }
}
