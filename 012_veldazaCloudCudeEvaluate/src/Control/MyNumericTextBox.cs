/*
 * Restricts a text box to unsigned whole numbers. Key presses outside a small set are swallowed
 * before they reach the text, and any insertion that leaves the whole text unparsable as UInt32 is
 * removed again. Empty or whitespace text is replaced by "0".
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.CloudCude.Evaluate.Control
{
    public class MyNumericTextBox : TextBox
    {
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Assigning Text re-enters this method with "0", which parses and passes through.
            if (string.IsNullOrWhiteSpace(this.Text)) this.Text = "0";
            else
            {
                TextChange[] ss = new TextChange[e.Changes.Count];
                e.Changes.CopyTo(ss, 0);
                // Only the first change in the batch is checked. For example, with "12" in the box
                // and "a" typed at the end, offset is 2 and "12a" fails to parse, so Remove(2, 1)
                // restores "12" and the caret returns to offset 2. The re-entry caused by that
                // assignment adds nothing, so it passes.
                int offset = ss[0].Offset;
                if (ss[0].AddedLength > 0)
                {
                    UInt32 val = 0;
                    // TryParse rejects signs, decimal points and values above 4294967295, so
                    // insertions like these are undone here as well.
                    if (!UInt32.TryParse(this.Text, out val))
                    {
                        this.Text = this.Text.Remove(offset, ss[0].AddedLength);
                        this.Select(offset, 0);
                    }
                }
            }

            base.OnTextChanged(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Numeric keypad digits, the keypad decimal and minus keys, and Tab pass. A second '.'
            // or '-' is swallowed, returning without calling the base handler.
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key.ToString() == "Tab" || e.Key == Key.Subtract)
            {
                if ((this.Text.Contains(".") && e.Key == Key.Decimal) || (this.Text.Contains("-") && e.Key == Key.Subtract))
                {
                    e.Handled = true;
                    return;
                }
                else
                {
                    e.Handled = false;
                }
            }
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.OemPeriod || e.Key == Key.OemMinus)
            {
                //数字
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    // Top-row digits, period and minus pass only when Shift is not the exact
                    // modifier set, which keeps the shifted symbols on those keys out. A duplicate
                    // '.' or '-' is swallowed as above.
                    if ((this.Text.Contains(".") && e.Key == Key.OemPeriod) || (this.Text.Contains("-") && e.Key == Key.OemMinus))
                    {
                        e.Handled = true;
                        return;
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
            else
            {
                // Every other key is marked handled before the base handler runs.
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }
    }
}
