/*
 * Keeps the text boxes wired to these handlers holding a signed decimal number, in two stages.
 * TextBox_KeyDown lets through only digit, decimal point, minus and Tab keys, and refuses a second
 * point or minus. TextBox_TextChanged then removes any just-added text that leaves the whole box
 * unparsable as a double.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox text1 = sender as TextBox;
            // A lone "-" fails Double.TryParse, so it is left in place before the parse check;
            // otherwise the first character of a negative number would be erased as soon as it was
            // typed.
            if (text1.Text.Length == 1)
            {
                if (text1.Text=="-")
                {
                    e.Handled = true;
                    return;
                }
            }

            TextBox tb = sender as TextBox;
            // Only the first change is used, and its Offset and AddedLength locate the inserted
            // text. Example: with "12" and "a" typed at offset 2, the text "12a" fails to parse,
            // so Remove(2, 1) gives back "12" and the caret returns to offset 2.
            TextChange[] change = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);
            int offset = change[0].Offset;
            if (change[0].AddedLength > 0)
            {             
                double num = 0;
                if (!Double.TryParse(tb.Text, out num))
                {
                    tb.Text = tb.Text.Remove(offset, change[0].AddedLength);
                    tb.Select(offset, 0);
                }              
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// //此函数用于判断数字符，对小数点-符合处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void  TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Numeric keypad keys and Tab are accepted without a Shift check; a "-" anywhere in
            // the text, not only at the start, blocks another minus.
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key.ToString() == "Tab" || e.Key == Key.Subtract)
            {
                if (tb.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }
                if (tb.Text.Contains("-") && e.Key == Key.Subtract)
                {
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
            }
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9)||e.Key == Key.OemPeriod || e.Key == Key.OemMinus)
            {
                // With Shift held, the top-row digit, period and minus keys type other characters,
                // so any such key press is refused.
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                {
                    e.Handled = true;
                    return;
                }
                if (tb.Text.Contains(".") && e.Key == Key.OemPeriod)
                {
                    e.Handled = true;
                    return;
                }
                if (tb.Text.Contains("-") && e.Key == Key.OemMinus)
                {
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
            }
            else
            {
                // Any other key is marked handled here.
                e.Handled = true;
            }
        }

     
    }

}
