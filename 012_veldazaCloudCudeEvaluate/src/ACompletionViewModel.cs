/*
 * Fill-in answer item: the constructor hands count and model to the IAnswer base, then calls Push,
 * which sets IsTrue to true and shows a Label with fixed text as MyUIElement.
 */
using System;
using System.Windows.Controls;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// 填空题
    /// </summary>
    [Serializable]
    public class ACompletionViewModel : IAnswer
    {
        public ACompletionViewModel(int count, ICompletionViewModel model)
            : base(count, model)
        {
            Push(count, model);
        }
        public override void Push(int count, IItem model)
        {
            IsTrue = true;
            MyUIElement = new Label()
            {
                Content = "答案"
            };
        }
    }
}
