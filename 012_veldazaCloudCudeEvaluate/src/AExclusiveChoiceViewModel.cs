/*
 * Single-choice answer item shown as a RadioButton. After the IAnswer base constructor runs, Push
 * binds the button's checked state two-way to this object's IsTrue, updating on each change. It
 * binds the button's GroupName to the model's GroupName and stores the button in MyUIElement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// 单选题
    /// </summary>
    [Serializable]
    public class AExclusiveChoiceViewModel : IAnswer
    {
        public AExclusiveChoiceViewModel(int count, IExclusiveChoiceViewModel model)
            : base(count, model)
        {
            Push(count, model);
        }
        public override void Push(int count, IItem model)
        {
            RadioButton rb = new RadioButton();
            Binding b = new Binding();
            b.Source = this;
            b.Mode = BindingMode.TwoWay;
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            b.Path = new PropertyPath("IsTrue");
            rb.SetBinding(RadioButton.IsCheckedProperty, b);
            // A new Binding is needed here, since WPF does not allow a binding to be changed once
            // SetBinding has used it.
            b = new Binding();
            b.Source = model;
            b.Path = new PropertyPath("GroupName");
            rb.SetBinding(RadioButton.GroupNameProperty, b);
            MyUIElement = rb;
        }
    }
}
