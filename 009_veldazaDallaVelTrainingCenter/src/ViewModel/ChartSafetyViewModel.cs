/*
 * Builds the safety-specification chart as one ChartSafetyModel per rule, from records sent under
 * the "InitChartData" token. The records' RadarMap JSON is deserialized, and the safety evaluation
 * items of all records are flattened into one sequence. Convert then merges items that share a
 * name into averaged entries. Each merged entry becomes a model with its percent and, when it has
 * sub-rules, one item per sub-rule whose brush is the model's brush scaled by the sub-rule's value
 * in ConvertBrush. SafetyModels keeps one instance, which is cleared and refilled on each
 * non-empty message.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using LiveCharts;
using LiveCharts.Defaults;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Messaging;
using NLog;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class ChartSafetyViewModel : ViewModelBase
    {
        /// <summary>
        /// One instance lives for the view model's lifetime; the view follows its collection change
        /// events rather than property replacement.
        /// </summary>
        ObservableCollection<ChartSafetyModel> safetyModels = new ObservableCollection<Model.ChartSafetyModel>();

        Logger logger = LogManager.GetCurrentClassLogger();

        public ChartSafetyViewModel()
        {
            Messenger.Default.Register<Object>(this, "InitChartData", InitChartData);
        }

        public ObservableCollection<ChartSafetyModel> SafetyModels
        {
            get { return safetyModels; }
            set { safetyModels = value; RaisePropertyChanged(() => SafetyModels); }
        }

        void InitChartData(Object obj)
        {
            try
            {
                var list = obj as List<RecordItemModel>;
                if (list == null || list.Count == 0)
                    return;        
                var access = list.FirstOrDefault().TaskType;
                
                // Items from all records go into one sequence, so a rule appearing in several
                // records is merged by Convert.
                var First = list.Select(x => JsonConvert.DeserializeObject<RadarMap>(x.RadarMap.ToString())).Select(x => x.SafetySpecification).SelectMany(x => x.EvaluativeItemList);
                var sc = Convert(First);
                // Clearing and refilling the same collection keeps existing bindings attached.
                SafetyModels.Clear();
                foreach (var item in sc)
                {
                    var model = new ChartSafetyModel();
                    // Count is already a whole percentage (0-100) from Convert, while sub-rule
                    // values below are fractions and are multiplied by 100.
                    model.Percent = item.Count;
                    model.Name = item.Name;
                    if (item.Details != null && item.Details.Count >= 1)
                    {
                        model.Items = new List<ChartSafetyItem>();
                        foreach (var i in item.Details)
                        {
                            var detail = new ChartSafetyItem();
                            detail.Name = i.Name;
                            detail.Percent = i.Value * 100d;
                            // Each sub-rule is shaded from its parent model's brush, so a lower
                            // value gives a darker, more transparent colour.
                            detail.Brush = ConvertBrush(model.Brush, i.Value);
                            model.Items.Add(detail);
                        }
                    }
                    SafetyModels.Add(model);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; models added before the failure stay in
                // SafetyModels.
                logger.Error("安全规范解析错误：" + ex.Message);
            }
        }

        /// <summary>
        /// Merges the items by Name into one entry per rule, keeping the order in which each name
        /// first appears. Each rule's count is the mean of its own items' values (in percent), and
        /// each sub-rule's value the mean of its values in those items.
        /// </summary>
        List<RadarEvaluativeItem> Convert(IEnumerable<RadarEvaluativeItem> items)
        {
            // Materializing once keeps the repeated counting below from re-running the deferred
            // JSON query.
            items = items.ToList();
            var ls = new List<RadarEvaluativeItem>();
            var w = new Dictionary<string, int>();
            foreach (var item in items)
            {
                // The total number of items with this name, used as the divisor on every
                // occurrence.
                var wp = items.Count(x => x.Name == item.Name);
                // A linear search of the merged list keeps first-appearance order, at the cost of
                // one scan per item.
                var find = ls.FirstOrDefault(x => x.Name == item.Name);
                if(find == null)
                {
                    var n = new RadarEvaluativeItem();
                    n.Name = item.Name;
                    // The running sum is kept in integer percent, so each RadarValue is truncated
                    // by the int cast before being added.
                    w[item.Name] = (int)(item.RadarValue * 100);
                    // Integer division on a partial sum; the count is the full mean only after the
                    // last occurrence, e.g. 0.5 then 0.75 give 50/2 = 25, then 125/2 = 62.
                    n.Count = w[item.Name] / wp;
                    if (item.Details != null && item.Details.Count >= 1)
                    {
                        n.Details = new List<RadarEvaluativeDetail>();
                        foreach (var detail in item.Details)
                        {
                            var dm = new RadarEvaluativeDetail();
                            dm.Name = detail.Name;
                            dm.Value = detail.Value;
                            // SumValue keeps the running total, so Value can be recomputed as a
                            // mean when later items add to it.
                            dm.SumValue = detail.Value;
                            n.Details.Add(dm);
                        }
                    }
                    ls.Add(n);
                }
                else
                {
                    w[item.Name] += (int)(item.RadarValue * 100);
                    find.Count = w[item.Name] / wp;
                    // Sub-rules are matched by name against the first item's list, so sub-rule
                    // names seen only in later items are not added.
                    if (item.Details != null && item.Details.Count >= 1 && find.Details != null)
                    {
                        foreach (var detail in find.Details)
                        {
                            var detail1 = item.Details.FirstOrDefault(x => x.Name == detail.Name);
                            if (detail1 != null)
                            {
                                detail.SumValue += detail1.Value;
                                // This is double division, so sub-rule means keep fractions,
                                // unlike the integer rule Count.
                                detail.Value = detail.SumValue / wp;
                            }
                        }
                    }
                }
            }
            return ls;
        }

        /// <summary>
        /// Multiplies every scRGB channel, alpha included, by p, so p = 1 keeps the colour and p =
        /// 0.5 halves each channel.
        /// </summary>
        Brush ConvertBrush(Brush brush,double p)
        {
            if (p <= 0.2)
                p = 0.2;

            var color = new Color();
            // The incoming brush is treated as a SolidColorBrush; its Color gives the channels to
            // scale.
            var solid = brush as SolidColorBrush;
            color.ScA = (float)(solid.Color.ScA * p);
            color.ScB = (float)(solid.Color.ScB * p);
            color.ScG = (float)(solid.Color.ScG * p);
            color.ScR = (float)(solid.Color.ScR * p);

            return new SolidColorBrush(color);
        }
    }
}
