/*
 * Builds a fill-in-the-blank question (ItemType 3) that starts with three editable candidate
 * answers and grows by one per AddItem. The public constructor only sets the type. GetMyItem is
 * the factory that creates a fully filled instance through the private constructor.
 */
using System.Windows;
namespace veldaza.CloudCude.Evaluate
{
    [System.Serializable]
    public class ICompletionViewModel : IItem
    {
        public ICompletionViewModel()
        {
            this.ItemType = 3;
        }
        ICompletionViewModel(int count, string bingName, int evaluateType)
            : base(count)
        {
            this.ItemType = 3;
            FillMyItem(count, bingName, evaluateType);
        }
        public override IItem GetMyItem(int count, string bingName, int evaluateType)
        {
            return new ICompletionViewModel(count, bingName, evaluateType);
        }
        public override void FillMyItem(int count, string bingName, int evaluateType)
        {
            EvaluateType = evaluateType;
            IBackString = "请输入填空题内容";
            // The options get Sort 1 to 3, and DownIsEnabled is false only for the third, which is
            // last.
            for (int i = 1; i <= 3; i++)
            {
                this.MyAnswer.Add(new ACompletionViewModel(i, this)
                {
                    ItemType = 3,
                    IBackString = "备选答案" + i,
                    DownIsEnabled = i < 3,
                    TextBlockVisibility = Visibility.Collapsed,
                    TextBoxVisibility = Visibility.Visible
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
        public override void AddItem()
        {
            // The base step runs first, then a new last option is added at the next 1-based
            // position. Example: with three options, the new one gets Sort 4 and the label 备选答案4.
            // Both expressions are evaluated before Add, so they read Count 3.
            base.AddItem();
            this.MyAnswer.Add(new ACompletionViewModel(this.MyAnswer.Count + 1, this)
            {
                ItemType = 3,
                IBackString = "备选答案" + (this.MyAnswer.Count + 1),
                DownIsEnabled = false,
                TextBlockVisibility = Visibility.Collapsed,
                TextBoxVisibility = Visibility.Visible
            });
            Globals.IsChange = true;
        }
    }
}
