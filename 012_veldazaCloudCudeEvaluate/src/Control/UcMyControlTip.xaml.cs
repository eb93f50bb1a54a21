/*
 * A user control that shows a text tip. The ShowText dependency property copies its value into the
 * TbText element. ShowAnimation first slides the control's top margin from 0 to 20 over 0.2
 * seconds. It then fades LbTip from fully visible to invisible over 1.5 seconds and finally resets
 * both values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;


namespace veldaza.CloudCude.Evaluate.Control
{
    /// <summary>
    /// UcMyControlTip.xaml 的交互逻辑
    /// </summary>
    public partial class UcMyControlTip : System.Windows.Controls.UserControl
    {
        public UcMyControlTip()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty ShowTextProperty =
            DependencyProperty.Register("ShowText", typeof(string), typeof(UcMyControlTip), new FrameworkPropertyMetadata(OnShowTextChanged));


        /// <summary>
        /// A null value is ignored, so the old text stays in TbText.
        /// </summary>
        private static void OnShowTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                UcMyControlTip tip = d as UcMyControlTip;
                tip.TbText.Text = e.NewValue.ToString();
            }
        }


        public string ShowText
        {
            set
            {
                SetValue(ShowTextProperty, value);
            }
            get
            {
                return (string)GetValue(ShowTextProperty);
            }
        }

        /*实例化效果*/
        private void ShowAnimation()
        {
            // The tip is made fully visible before the slide starts, undoing the opacity of 0 left
            // by the previous run.
            this.LbTip.Opacity = 1;
            ThicknessAnimation ta = new ThicknessAnimation();
            ta.From = new Thickness(0);
            ta.To = new Thickness(0, 20, 0, 0);
            ta.Duration = TimeSpan.FromSeconds(0.2);//持续时间
            ta.Completed += delegate(object s, EventArgs args)
            {
                DoubleAnimation da = new DoubleAnimation();
                da.From = 1;
                da.To = 0;
                da.Duration = TimeSpan.FromSeconds(1.5);
                da.Completed += delegate(object ss, EventArgs argss)
                {
                    // Both animations are removed before the final values are assigned. Otherwise
                    // the held end values would keep overriding the local Opacity and Margin.
                    this.BeginAnimation(Canvas.MarginProperty, null);
                    this.LbTip.BeginAnimation(OpacityProperty, null);
                    this.LbTip.Opacity = 0;
                    this.Margin = new Thickness(0);
                };
                this.LbTip.BeginAnimation(OpacityProperty, da);
            };

            // The last 80 percent of the 0.2-second slide slows down.
            ta.DecelerationRatio = 0.8;
            this.BeginAnimation(Canvas.MarginProperty, ta);
        }
    }
}
