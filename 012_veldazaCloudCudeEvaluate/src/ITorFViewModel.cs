/*
 * Builds a true/false question (ItemType 2) with exactly two fixed options, shown as read-only
 * text. 正确 has IsTrue true and 错误 has IsTrue false. AddVisibility is collapsed, so the add control
 * is hidden. GetMyItem creates the filled instance through the private constructor.
 */
using System;
using System.Windows;
using veldaza.DallaVel.Model;

namespace veldaza.CloudCude.Evaluate
{
    [Serializable]
    public class ITorFViewModel : IItem
    {
        public ITorFViewModel()
            : base()
        {
            this.ItemType = 2; 
        }
        ITorFViewModel(int count, string bingName, int evaluateType)
            : base(count)
        {
            this.ItemType = 2;
            FillMyItem(count, bingName, evaluateType);
        }

        public override string GroupType
        {
            get
            {
                return "ATorFViewModel";
            }
        }
        public override IItem GetMyItem(int count, string bingName, int evaluateType)
        {
            return new ITorFViewModel(count, bingName, evaluateType);
        }
        public override void FillMyItem(int count, string bingName, int evaluateType)
        {
            EvaluateType = evaluateType;
            IBackString = "请输入判断题内容";
            // A group name unique to this question, made from a GUID with the dashes removed.
            this.GroupName = "group_" + System.Guid.NewGuid().ToString().Replace("-", "");
            // Both options receive the question's count as their Sort, not 1 and 2. Their IContent
            // is assigned from null, so it does not set the dirty flag, but IsTrue does.
            this.MyAnswer.Add(new ATorFViewModel(count, this)
            {
                ItemType = 2,
                IContent = "正确",
                IsTrue = true,
                TextBlockVisibility = Visibility.Visible,
                TextBoxVisibility = Visibility.Collapsed,
                DefaultThemeColorBrush = DefaultThemeColorBrush
            });
            this.MyAnswer.Add(new ATorFViewModel(count, this)
            {
                ItemType = 2,
                IContent = "错误",
                IsTrue = false,
                TextBlockVisibility = Visibility.Visible,
                TextBoxVisibility = Visibility.Collapsed,
                DefaultThemeColorBrush = DefaultThemeColorBrush
            });
            this.SortInfo.Sort = count;
            this.SortInfo.BingName = bingName;
            this.TextBlockVisibility = Visibility.Collapsed;
            this.TextBoxVisibility = Visibility.Visible;
            this.AddVisibility = Visibility.Collapsed;
            this.AddImageVisibility = Visibility.Visible;
            this.ScoreButtonVisibility = Visibility.Visible;
            this.TextVisibility = Visibility.Visible;
            this.TextEditorVisibility = Visibility.Collapsed;
            // Marks the document changed even before any edit, so creating a true/false question
            // counts as a change.
            Globals.IsChange = true;
        }
        public override void EditGroupName(int count)
        {
            base.EditGroupName(count);
        }
    }
}
