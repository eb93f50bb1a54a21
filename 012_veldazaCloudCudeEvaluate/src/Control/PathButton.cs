/*
 * A Button that recolours a Path inside its content to give hover and press feedback. When the
 * button is initialized, it finds the Path and remembers its original Fill. Entering with the
 * mouse paints MouseEnterColor, pressing the left button paints PushColor, and releasing it or
 * leaving restores a colour. All handlers do nothing if no Path was found.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;




namespace veldaza.CloudCude.Evaluate.Control
{
    public class PathButton : Button
    {
        /// <summary>
        /// The Path whose Fill is swapped; it stays null when the content holds no Path.
        /// </summary>
        Path pathContent;
        /// <summary>
        /// The Path's Fill as it was when the button was initialized, restored when the mouse
        /// leaves.
        /// </summary>
        Brush DefaultColor;
        public PathButton()
        {
            // Defaults are set in the constructor, before markup property values are applied, so
            // values given in XAML replace them.
            this.MouseEnterColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFDEDEDE"));
            this.PushColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFB8B8B8"));
        }


        /// <summary>
        /// OnInitialized runs after the content has been assigned, so the Path can be looked up
        /// here.
        /// </summary>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            pathContent = Common.FindVisualChild<Path>(this.Content as DependencyObject);
            if (pathContent != null)
            {
                DefaultColor = pathContent.Fill;
            }
        }

        #region MouseEnterColor
        public SolidColorBrush MouseEnterColor
        {
            get { return (SolidColorBrush)GetValue(MouseEnterColorProperty); }
            set { SetValue(MouseEnterColorProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MouseEnterColor.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MouseEnterColorProperty =
            DependencyProperty.Register("MouseEnterColor", typeof(SolidColorBrush), typeof(PathButton));
        

        public SolidColorBrush PushColor
        {
            get { return (SolidColorBrush)GetValue(PushColorProperty); }
            set { SetValue(PushColorProperty, value); }
        }

        // Using a DependencyProperty as the backing store for PushColor.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PushColorProperty =
            DependencyProperty.Register("PushColor", typeof(SolidColorBrush), typeof(PathButton));
        #endregion


        #region 鼠标进入离开、按下释放等
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (pathContent != null)
            {
                pathContent.Fill = MouseEnterColor;
            }
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (pathContent != null)
            {
                pathContent.Fill = DefaultColor;
            }
        }
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (pathContent != null)
            {
                pathContent.Fill = PushColor;
            }
        }
        /// <summary>
        /// On release, IsMouseOver decides the colour: releasing over the button returns to the
        /// hover colour, otherwise to the original fill.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (pathContent != null)
            {
                if (this.IsMouseOver)
                    pathContent.Fill = MouseEnterColor;
                else
                    pathContent.Fill = DefaultColor;
            }
        }
        #endregion

    }
}
