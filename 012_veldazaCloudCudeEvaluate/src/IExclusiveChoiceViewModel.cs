/*
 * Builds a single-choice question (ItemType 0) that starts with two options and allows up to 26.
 * GetMyItem creates a filled instance through the private constructor, which calls FillMyItem; the
 * public constructor only sets the type. Each option receives the question's
 * DefaultThemeColorBrush.
 */
using System;
using System.Linq;
using System.Windows;
using veldaza.DallaVel.Model;
namespace veldaza.CloudCude.Evaluate
{
    [Serializable]
    public class IExclusiveChoiceViewModel : IItem
    {
        public IExclusiveChoiceViewModel() 
            : base()
        {
            this.ItemType = 0; 
        }
        IExclusiveChoiceViewModel(int count, string bingName, int evaluateType)
            : base(count)
        {
            this.ItemType = 0;
            FillMyItem(count, bingName, evaluateType);
        }
        public override IItem GetMyItem(int count, string bingName, int evaluateType)
        {
            return new IExclusiveChoiceViewModel(count, bingName, evaluateType);
        }
        public override void FillMyItem(int count, string bingName, Int32 evaluateType)
        {
            EvaluateType = evaluateType;
            IBackString = "请输入单选题内容";
            this.SortInfo.Sort = count;
            this.SortInfo.BingName = bingName;
            // A GUID with its dashes removed gives each question its own group name. Its options
            // then share a group that differs from every other question's.
            this.GroupName = "group_" + System.Guid.NewGuid().ToString().Replace("-", "");
            this.TextBlockVisibility = Visibility.Collapsed;
            this.TextBoxVisibility = Visibility.Visible;
            this.TextVisibility = Visibility.Visible;
            this.TextEditorVisibility = Visibility.Collapsed;
            this.AddImageVisibility = Visibility.Visible;
            this.ScoreButtonVisibility = Visibility.Visible;
            // The options get Sort 1 and 2. Only the second, which is last, has DownIsEnabled
            // false.
            for (int i = 1; i <= 2; i++)
            {
                // On the right side of the initializer, DefaultThemeColorBrush refers to this
                // question's brush, which is copied into the option.
                this.MyAnswer.Add(new AExclusiveChoiceViewModel(i,this)
                {
                    ItemType = 0,
                    DownIsEnabled = i < 2,
                    TextBlockVisibility = Visibility.Collapsed,
                    IBackString = "选项" + i,
                    TextBoxVisibility = Visibility.Visible,
                    DefaultThemeColorBrush = DefaultThemeColorBrush
                });
            }
        }

        /// <summary>
        /// Returns the option type name. IMultipleChoiceViewModel returns the same string.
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
            // The call does nothing once 26 options exist.
            if (this.MyAnswer.Count < 26)
            {
                // A fresh group name is generated on every add, before the new option is created.
                this.GroupName = "group_" + System.Guid.NewGuid().ToString().Replace("-", "");
                this.MyAnswer.Add(new AExclusiveChoiceViewModel(this.MyAnswer.Count + 1, this)
                {
                    ItemType = 0,
                    IBackString = "选项" + (this.MyAnswer.Count + 1),
                    DownIsEnabled = false,
                    TextBlockVisibility = Visibility.Collapsed,
                    TextBoxVisibility = Visibility.Visible,
                    DefaultThemeColorBrush = DefaultThemeColorBrush
                });
                Globals.IsChange = true;
            }

        }
        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override void EditGroupName(int count)
        {
            base.EditGroupName(count);

        }
    }
}
