/*
 * Builds a text-description item (ItemType 4) with no options, edited as rich text rather than in
 * the plain text box. GetMyItem creates it through the private constructor. FillMyItem stores an
 * empty FlowDocument and shows only the text box and the text editor.
 */
using System;
using veldaza.DallaVel.Model;
using System.Windows;
namespace veldaza.CloudCude.Evaluate
{
    [Serializable]
    public class ITextViewModel : IItem
    {
        public ITextViewModel() 
            : base()
        {
            this.ItemType = 4; 
        }
        ITextViewModel(int count, string bingName, int evaluateType)
            : base(count)
        {
            this.ItemType = 4;
            FillMyItem(count, bingName, evaluateType);
        }
        public override IItem GetMyItem(int count, string bingName, int evaluateType)
        {
            return new ITextViewModel(count, bingName, evaluateType);
        }
        public override void FillMyItem(int count, string bingName, int evaluateType)
        {
            EvaluateType = evaluateType;
            IBackString = "请输入文本描述内容";
            this.SortInfo.Sort = count;
            // An empty XAML FlowDocument holding one empty Paragraph, with a fixed font list and
            // padding. It is kept as a string in Document.
            string strDocument = "<FlowDocument FontFamily=\"Microsoft YaHei, Lucida Sans Unicode, Verdana\" PagePadding=\"5,0,5,0\" AllowDrop=\"True\" NumberSubstitution.CultureSource=\"User\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Paragraph /></FlowDocument>";
            this.Document = strDocument;
            this.SortInfo.BingName = bingName;
            this.TextBlockVisibility = Visibility.Collapsed;
            this.TextBoxVisibility = Visibility.Visible;
            this.AddImageVisibility = Visibility.Collapsed;
            this.AddVisibility = Visibility.Collapsed;
            this.ScoreButtonVisibility = Visibility.Collapsed;
            this.NumberTextVisibility = Visibility.Collapsed;
            this.TextVisibility = Visibility.Collapsed;
            this.TextEditorVisibility = Visibility.Visible;
        }
        /// <summary>
        /// Delegates only, so no option is added.
        /// </summary>
        public override void AddItem()
        {
            base.AddItem();
        }
    }
}
