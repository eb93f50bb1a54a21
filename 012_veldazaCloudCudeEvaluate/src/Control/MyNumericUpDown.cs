/*
 * Keeps a numeric up-down from holding an empty value and drops its own key handling.
 */
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace veldaza.CloudCude.Evaluate.Control
{
    public class MyNumericUpDown : NumericUpDown
    {
        protected override void OnValueChanged(double? oldValue, double? newValue)
        {
            if (!newValue.HasValue)
            {
                // Setting Value re-enters this method with 0, and that call reaches the base. The
                // null change itself is never passed on.
                this.Value = 0;
                return;
            }

            base.OnValueChanged(oldValue, newValue);
        }

        /// <summary>
        /// The body is empty and does not call the base, so NumericUpDown's key processing in this
        /// override is skipped.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            
        }
    }
}
