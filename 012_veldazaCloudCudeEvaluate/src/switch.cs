/*
 * Page-switch effects built around a WPF Storyboard. abstractSwitch holds a stage canvas, a panel
 * rectangle and one storyboard. Assigning Panel makes it visible, and the panel is hidden again
 * when the storyboard completes. Each subclass constructor fills the storyboard: one hides the
 * panel at once, one fades the panel out, and two grow the stage's width from zero to its current
 * width. The storyboard still has to be begun by the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace veldaza.CloudCude.Evaluate
{
    public abstract class abstractSwitch
    {
        private Canvas _stage;
        Rectangle _panel;
        Storyboard _storyboard = new Storyboard();
        public abstractSwitch()
        {
            _storyboard.Completed += new EventHandler(_storyboard_Completed);
        }

        private void _storyboard_Completed(object sender, EventArgs e)
        {
            // Hiding the panel after the animation matters because a fully transparent panel still
            // receives mouse input while it is Visible.
            Panel.Visibility = Visibility.Hidden;
        }

        public Canvas Stage
        {
            get { return _stage; }
            set { _stage = value; }
        }

        public Rectangle Panel
        {
            get { return _panel; }
            set
            {
                _panel = value;
                Panel.Visibility = Visibility.Visible;
            }
        }

        public Storyboard Storyboard
        {
            get { return _storyboard; }
            set { _storyboard = value; }
        }
    }
    public class SwitchFF00003D : abstractSwitch
    {
        public SwitchFF00003D(Canvas stage, Rectangle panel, TimeSpan timeSpan)
        {
            this.Stage = stage;
            this.Panel = panel;
            // The panel is hidden right after the Panel setter showed it, and no animation is
            // added, so the storyboard stays empty.
            this.Panel.Visibility = Visibility.Hidden;
        }
    }

    public class SwitchFF00003E : abstractSwitch
    {
        public SwitchFF00003E(Canvas stage, Rectangle panel, TimeSpan timeSpan)
        {
            Stage = stage;
            Panel = panel;
            DoubleAnimation animation = new DoubleAnimation(1, 0, new Duration(timeSpan));
            // The animation finds its target by name, so panel.Name must be registered in the name
            // scope where the storyboard is begun.
            Storyboard.SetTargetName(animation, panel.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.Opacity)"));
            Storyboard.Children.Add(animation);
        }
    }

    public class SwitchFF00003F : abstractSwitch
    {
        public SwitchFF00003F(Canvas stage, Rectangle panel, TimeSpan timeSpan, string Direction)
        {
            Stage = stage;
            Panel = panel;
            Panel.Opacity = 0;

            DoubleAnimation animation = null;
            // Both directions animate the width the same way; only the alignment differs,
            // anchoring the stage right for Previous and left for Next. Any other Direction leaves
            // animation null.
            switch (Direction)
            {
                case "Previous":
                    Stage.HorizontalAlignment = HorizontalAlignment.Right;
                    animation = new DoubleAnimation(0, stage.ActualWidth, new Duration(timeSpan));
                    break;
                case "Next":
                    Stage.HorizontalAlignment = HorizontalAlignment.Left;
                    animation = new DoubleAnimation(0, stage.ActualWidth, new Duration(timeSpan));
                    break;
            }
            Storyboard.SetTargetName(animation, stage.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(FrameworkElement.Width)"));
            Storyboard.Children.Add(animation);

        }
    }

    public class SwitchFF00008C : abstractSwitch
    {
        public SwitchFF00008C(Canvas stage, Rectangle panel, TimeSpan timeSpan)
        {
            Stage = stage;
            Panel = panel;
            Panel.Opacity = 0;
            DoubleAnimation animation = null;
            // The end value is read at construction, so the stage must already be laid out; a
            // stage not yet measured has an ActualWidth of 0.
            animation = new DoubleAnimation(0, stage.ActualWidth, new Duration(timeSpan));

            Storyboard.SetTargetName(animation, stage.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(FrameworkElement.Width)"));
            Storyboard.Children.Add(animation);

        }
    }
}
