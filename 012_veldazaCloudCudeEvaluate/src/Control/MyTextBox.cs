/*
 * Moves keyboard focus into the text box each time it becomes visible, by watching IsVisible
 * changes after the base handling.
 */
using System.Windows;
using System.Windows.Controls;

namespace veldaza.CloudCude.Evaluate.Control
{
    /// <summary>
    /// MyTextBox组件
    /// </summary>
    public class MyTextBox : TextBox
    {
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == UIElement.IsVisibleProperty && (bool)e.NewValue == true) this.Focus();
        }
    }
}
