/*
 * Wraps a true-or-false answer in a radio button for display: the constructor shows the text
 * block, hides the text box, and builds the control through Push, which stores the button in
 * MyUIElement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using veldaza.Communication.Model;
using veldaza.CloudCude.Evaluate.Model;

namespace veldaza.CloudCude.Evaluate
{
    [Serializable]
    public  class ATorFViewModel : IAnswer
    {
        public ATorFViewModel (int count, ITorFViewModel model) : base(count, model)
        {
          
            TextBlockVisibility = System.Windows.Visibility.Visible;
            TextBoxVisibility = System.Windows.Visibility.Collapsed;
            Push(count, model);
        }

        public override void Push(int count, IItem model)
        {
            var r = new RadioButton();
            // The two-way binding with PropertyChanged updates IsTrue as soon as the button is
            // checked or unchecked.
            r.SetBinding(RadioButton.IsCheckedProperty, new Binding {Source = this,Path = new PropertyPath("IsTrue"),Mode = BindingMode.TwoWay,UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            r.SetBinding(RadioButton.GroupNameProperty,new Binding {Source = model,Path=new PropertyPath("GroupName")});
            MyUIElement = r;
        }

    }
}
