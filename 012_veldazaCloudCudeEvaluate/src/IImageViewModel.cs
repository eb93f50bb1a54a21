/*
 * Builds an image item (ItemType 5) that has no options: FillMyItem leaves MyAnswer empty and
 * clears the prompt text. It shows the text block, text box and add-image controls, and hides the
 * add, score, number, text and editor controls. GetMyItem creates a filled instance through the
 * private constructor.
 */
using System;
using veldaza.DallaVel.Model;
using System.Windows;
namespace veldaza.CloudCude.Evaluate
{
    [Serializable]
    public class IImageViewModel : IItem
    {
        public IImageViewModel() 
            : base()
        {
            this.ItemType = 5;
        }
        IImageViewModel(int count, string bingName, int evaluateType)
            : base(count)
        {
            this.ItemType = 5;
            FillMyItem(count, bingName, evaluateType);
        }
        public override IItem GetMyItem(int count, string bingName, int evaluateType)
        {
            return new IImageViewModel(count, bingName, evaluateType);
        }
        public override void FillMyItem(int count, string bingName, int evaluateType)
        {
            EvaluateType = evaluateType;
            IBackString = "";
            this.SortInfo.Sort = count;
            this.SortInfo.BingName = bingName;
            this.TextBlockVisibility = Visibility.Visible;
            this.TextBoxVisibility = Visibility.Visible;
            this.AddImageVisibility = Visibility.Visible;
            this.AddVisibility = Visibility.Collapsed;
            this.ScoreButtonVisibility = Visibility.Collapsed;
            this.NumberTextVisibility = Visibility.Collapsed;
            this.TextVisibility = Visibility.Collapsed;
            this.TextEditorVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Only delegates, so no option is added here.
        /// </summary>
        public override void AddItem()
        {
            base.AddItem();

        }
    }
}
