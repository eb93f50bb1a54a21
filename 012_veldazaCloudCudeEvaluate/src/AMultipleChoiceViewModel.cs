/*
 * Multiple-choice answer item shown as a CheckBox. After the IAnswer base constructor runs, Push
 * binds the box's checked state two-way to this object's IsTrue, updating on each change. No group
 * is set, so any number of options can be checked together.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// 多选题
    /// </summary>
    [Serializable]
    public class AMultipleChoiceViewModel : IAnswer
    {
        public AMultipleChoiceViewModel(int count, IMultipleChoiceViewModel model)
            : base(count, model)
        {
            Push(count, model);
        }
        public override void Push(int count, IItem model)
        {
            CheckBox cb = new CheckBox();
            Binding b = new Binding();
            b.Source = this;
            b.Mode = BindingMode.TwoWay;
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            b.Path = new PropertyPath("IsTrue");
            cb.SetBinding(CheckBox.IsCheckedProperty, b);
            MyUIElement = cb;
        }
    }
}
