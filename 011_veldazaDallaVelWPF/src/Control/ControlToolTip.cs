using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace veldaza.DallaVel.WPF.Control
{
    /// <summary>
    /// The main window's notice strip. Globals.ShowToolTip sets Text to "N,message" with a new N each
    /// time, so the same message shown twice is still a change; the strip shows the message after
    /// the first comma for a few seconds, then hides.
    /// </summary>
    public class ControlToolTip : Border
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(ControlToolTip), new PropertyMetadata(null, OnTextChanged));

        private readonly TextBlock textBlock = new TextBlock { Foreground = Brushes.White, Margin = new Thickness(12, 6, 12, 6), TextWrapping = TextWrapping.Wrap };

        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };

        public ControlToolTip()
        {
            Child = textBlock;
            Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x33, 0x33, 0x33));
            CornerRadius = new CornerRadius(4);
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Top;
            IsHitTestVisible = false;
            Visibility = Visibility.Collapsed;
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>Shows text over the window's content for a few seconds.</summary>
        public void Show(Window owner, string text)
        {
            Text = owner.GetHashCode() + "" + DateTime.Now.Ticks + "," + text;
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tip = (ControlToolTip)d;
            string text = e.NewValue as string ?? "";
            tip.textBlock.Text = text.Substring(text.IndexOf(',') + 1);
            tip.Visibility = Visibility.Visible;
            tip.timer.Stop();
            tip.timer.Start();
        }
    }
}
