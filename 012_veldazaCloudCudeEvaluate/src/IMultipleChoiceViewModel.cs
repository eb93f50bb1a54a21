/*
 * Builds a multiple-choice question (ItemType 1) that starts with two options and is capped at 26.
 * Like the single-choice question, it creates filled instances through GetMyItem and passes its
 * DefaultThemeColorBrush to each option. It sets no GroupName, and it adds options without calling
 * the base AddItem.
 */
using System;
using System.Linq;
using System.Windows;
using veldaza.DallaVel.Model;

namespace veldaza.CloudCude.Evaluate
{
    [Serializable]
    public class IMultipleChoiceViewModel : IItem
    {
        public IMultipleChoiceViewModel() 
            : base()
        {
            this.ItemType = 1; 
        }
        IMultipleChoiceViewModel(int count, string bingName, int evaluateType)
            : base(count)
        {
            this.ItemType = 1;
            FillMyItem(count, bingName, evaluateType);
        }
        public override IItem GetMyItem(int count, string bingName, int evaluateType)
        {
            return new IMultipleChoiceViewModel(count, bingName, evaluateType);
        }
        public override void FillMyItem(int count, string bingName, int evaluateType)
        {
            EvaluateType = evaluateType;
            IBackString = "请输入多选题内容";
            // The options get positions 1 and 2, and only the last one has its down button
            // disabled.
            for (int i = 1; i <= 2; i++)
            {
                this.MyAnswer.Add(new AMultipleChoiceViewModel(i, this)
                {
                    ItemType = 1,
                    DownIsEnabled = i < 2,
                    IBackString = "选项" + i,
                    TextBlockVisibility = Visibility.Collapsed,
                    TextBoxVisibility = Visibility.Visible,
                    DefaultThemeColorBrush = DefaultThemeColorBrush
                });
            }
            this.SortInfo.Sort = count;
            this.SortInfo.BingName = bingName;
            this.TextBlockVisibility = Visibility.Collapsed;
            this.TextBoxVisibility = Visibility.Visible;
            this.AddImageVisibility = Visibility.Visible;
            this.ScoreButtonVisibility = Visibility.Visible;
            this.TextVisibility = Visibility.Visible;
            this.TextEditorVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Returns the single-choice option type name.
        /// </summary>
        public override string GroupType
        {
            get
            {
                return "AExclusiveChoiceViewModel";
            }
        }
        public override void AddItem()
        {
            // Once 26 options exist, the call does nothing and the dirty flag keeps its value.
            if (this.MyAnswer.Count < 26)
            {
                // Count + 1 is read before Add. With two options, the new one gets Sort 3 and the
                // label 选项3.
                this.MyAnswer.Add(new AMultipleChoiceViewModel(this.MyAnswer.Count + 1, this)
                {
                    ItemType = 1,
                    IBackString = "选项" + (this.MyAnswer.Count + 1),
                    DownIsEnabled = false,
                    TextBlockVisibility = Visibility.Collapsed,
                    TextBoxVisibility = Visibility.Visible,
                    DefaultThemeColorBrush = DefaultThemeColorBrush
                });
                Globals.IsChange = true;
            }

        }
    }
}
