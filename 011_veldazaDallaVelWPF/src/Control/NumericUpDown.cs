using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.Control
{
    /// <summary>A whole number between MinNum and MaxNum, typed or stepped with its two buttons.</summary>
    public class NumericUpDown : StackPanel
    {
        private readonly TextBox box = new TextBox { Width = 48, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
        private int num;

        public NumericUpDown()
        {
            Orientation = Orientation.Horizontal;
            var down = new Button { Content = "-", Width = 24 };
            var up = new Button { Content = "+", Width = 24 };
            down.Click += (s, e) => Num = num - 1;
            up.Click += (s, e) => Num = num + 1;
            box.LostFocus += (s, e) => Num = int.TryParse(box.Text, out int value) ? value : num;
            Children.Add(down);
            Children.Add(box);
            Children.Add(up);
            box.Text = "0";
        }

        public int MinNum { get; set; } = int.MinValue;

        public int MaxNum { get; set; } = int.MaxValue;

        public int Num
        {
            get { return num; }
            set
            {
                num = Math.Max(MinNum, Math.Min(MaxNum, value));
                box.Text = num.ToString();
            }
        }
    }
}
