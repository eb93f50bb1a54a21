/*
 * Turns a batch of training record items into per-item compliance percentages for the
 * operation-specification chart. The constructor subscribes to the default MVVM Light messenger
 * under the "InitChartData" token. When a List<RecordItemModel> arrives there, InitChartData
 * parses each record's RadarMap JSON and takes its OperationSpecification section. It groups the
 * evaluated entries by name and averages their IsStandard flags, counted as 0 or 100. The results
 * replace the contents of OperationModels, AgvNumber receives the mean of those percentages, and
 * any exception is only logged.
 */
using GalaSoft.MvvmLight;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 操作规范图形模块
    /// </summary>
    public class ChartOperationViewModel : ViewModelBase
    {
        /// <summary>
        /// 日志
        /// </summary>
        private Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 操作规范百分比
        /// </summary>
        private double agvNumber;

        /// <summary>
        /// 单个操作规范列表
        /// </summary>
        private ObservableCollection<ChartOperationModel> operationModels = new ObservableCollection<ChartOperationModel>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public ChartOperationViewModel()
        {
            /// <summary>
            /// 接收初始化图形通知
            /// </summary>
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "InitChartData", InitChartData);
        }

        /// <summary>
        /// 单个操作规范列表
        /// </summary>
        public ObservableCollection<ChartOperationModel> OperationModels
        {
            get
            {
                return operationModels;
            }

            set
            {
                // Replacing the whole collection raises a change for the property. InitChartData
                // instead clears and refills the existing instance, so bound views follow the
                // collection's own notifications.
                operationModels = value;
                RaisePropertyChanged(() => OperationModels);
            }
        }

        /// <summary>
        /// 操作规范百分比
        /// </summary>
        public double AgvNumber
        {
            get
            {
                return agvNumber;
            }

            set
            {
                agvNumber = value;
                RaisePropertyChanged(() => AgvNumber);
            }
        }

        /// <summary>
        /// 初始化图形数据
        /// </summary>
        private void InitChartData(object obj)
        {
            try
            {
                // A payload of any other type, or null, yields null here, and the method returns
                // without touching the chart.
                List<RecordItemModel> ItemResults = obj as List<RecordItemModel>;

                if (ItemResults == null || ItemResults.Count == 0)
                {
                    return;
                }

                // The task type is read from the first record only, and it decides the grouping
                // for the whole batch.
                int taskType = ItemResults.FirstOrDefault().TaskType;

                // Each record's RadarMap is turned into text and parsed as RadarMap JSON. The
                // query is lazy, so parsing happens each time list is enumerated: once by the loop
                // and once by the average.
                var operationSpecification = ItemResults.Select(x => JsonConvert.DeserializeObject<RadarMap>(x.RadarMap.ToString())).Select(x => x.OperationSpecification);
                //任务类型（0标准化成图 1专业理论评估）
                IEnumerable<RadarEvaluativeItem> list;
                if (taskType == 1)
                {
                    // Task type 1 groups the top-level evaluated items by name. A group's
                    // percentage is the share of standard entries: three entries with two standard
                    // average to 66.67, which Convert.ToInt32 rounds to 67.
                    list = operationSpecification
                        .SelectMany(x => x.EvaluativeItemList).GroupBy(x => new { Name = x.Name })
                        .Select(g => new RadarEvaluativeItem
                        {
                            Name = g.Key.Name,
                            Count = Convert.ToInt32(g.Average(m => m.IsStandard ? 100 : 0))
                        });
                }
                else
                {
                    // Other task types go one level deeper. They group the Details of every
                    // evaluated item by name, using the same 0-or-100 averaging.
                    list = operationSpecification
                        .SelectMany(x => x.EvaluativeItemList)
                        .SelectMany(x => x.Details)
                        .GroupBy(x => new { Name = x.Name })
                        .Select(g => new RadarEvaluativeItem
                        {
                            Name = g.Key.Name,
                            Count = Convert.ToInt32(g.Average(m => m.IsStandard ? 100 : 0))
                        });
                }

                // The old items are removed before the new ones are built, so a failure below
                // leaves the list empty or partly filled.
                OperationModels.Clear();
                foreach (var item in list)
                {
                    ChartOperationModel chartOperation = new ChartOperationModel();
                    chartOperation.Percent = item.Count;
                    chartOperation.Name = item.Name;
                    OperationModels.Add(chartOperation);
                }
                // With no grouped entries, Average throws and the catch block logs it. Otherwise
                // AgvNumber is the plain mean of the rounded percentages; for example, 67 and 100
                // give 83.5.
                AgvNumber = list.Average(x => x.Count);
            }
            catch (Exception ex)
            {
                logger.Error("操作规范解析错误" + ex.Message);
            }

        }
    }
}
