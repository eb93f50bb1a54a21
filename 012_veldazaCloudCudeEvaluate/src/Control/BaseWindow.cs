/*
 * Sets up borderless, transparent windows whose look comes from the application's
 * "DefaultWindowStyle" resource. It registers dependency properties that a style or template can
 * bind to: caption height, caption brushes, a highlight brush, a header template and two button
 * visibility flags. The class itself never reads them. It also offers an attached CornerRadius
 * property. The constructor fixes transparency, centring, style and a height cap, and a left mouse
 * press that reaches the window starts a window drag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace veldaza.CloudCude.Evaluate.Control
{
    public class BaseWindow : Window
    {
        /// <summary>
        /// Defaults to 26 device-independent units when no style or local value sets it.
        /// </summary>
        public static readonly DependencyProperty CaptionHeightProperty =
             DependencyProperty.Register("CaptionHeight", typeof(double), typeof(BaseWindow), new PropertyMetadata(26D));

        public double CaptionHeight
        {
            get { return (double)GetValue(CaptionHeightProperty); }
            set { SetValue(CaptionHeightProperty, value); }
        }

        public static readonly DependencyProperty CaptionBackgroundProperty =
             DependencyProperty.Register("CaptionBackground", typeof(System.Windows.Media.Brush), typeof(BaseWindow), new PropertyMetadata(null));

        public System.Windows.Media.Brush CaptionBackground
        {
            get { return (System.Windows.Media.Brush)GetValue(CaptionBackgroundProperty); }
            set { SetValue(CaptionBackgroundProperty, value); }
        }


        public static readonly DependencyProperty CaptionForegroundProperty =
             DependencyProperty.Register("CaptionForeground", typeof(System.Windows.Media.Brush), typeof(BaseWindow), new PropertyMetadata(null));

        public Brush CaptionForeground
        {
            get { return (Brush)GetValue(CaptionForegroundProperty); }
            set { SetValue(CaptionForegroundProperty, value); }
        }

        public static readonly DependencyProperty TypeHighLightColorProperty =
           DependencyProperty.Register("TypeHighLightColor", typeof(System.Windows.Media.Brush), typeof(BaseWindow), new PropertyMetadata(null));

        public Brush TypeHighLightColor
        {
            get { return (Brush)GetValue(TypeHighLightColorProperty); }
            set { SetValue(TypeHighLightColorProperty, value); }
        }

        /// <summary>
        /// Registered as attached so that any element, not only a BaseWindow, can carry a corner
        /// radius through GetCornerRadius and SetCornerRadius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
             DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(BaseWindow), new FrameworkPropertyMetadata(null));

        public static CornerRadius GetCornerRadius(DependencyObject d)
        {
            return (CornerRadius)d.GetValue(BaseWindow.CornerRadiusProperty);
        }

        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(BaseWindow.CornerRadiusProperty, value);
        }

        public static readonly DependencyProperty HeaderProperty =
         DependencyProperty.Register("Header", typeof(ControlTemplate), typeof(BaseWindow), new PropertyMetadata(null));

        public ControlTemplate Header
        {
            get { return (ControlTemplate)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Both this and MinimizedVisibility default to Visible, so nothing bound to them is hidden
        /// unless a window sets another value.
        /// </summary>
        public static readonly DependencyProperty MaximizedVisibilityProperty =
         DependencyProperty.Register("MaximizedVisibility", typeof(Visibility), typeof(BaseWindow), new PropertyMetadata(Visibility.Visible));

        public Visibility MaximizedVisibility
        {
            get { return (Visibility)GetValue(MaximizedVisibilityProperty); }
            set { SetValue(MaximizedVisibilityProperty, value); }
        }

        public static readonly DependencyProperty MinimizedVisibilityProperty =
         DependencyProperty.Register("MinimizedVisibility", typeof(Visibility), typeof(BaseWindow), new PropertyMetadata(Visibility.Visible));

        public Visibility MinimizedVisibility
        {
            get { return (Visibility)GetValue(MinimizedVisibilityProperty); }
            set { SetValue(MinimizedVisibilityProperty, value); }
        }

        public BaseWindow()
        {
            // Must be set before the window is shown, and WPF also requires WindowStyle to be None
            // at show time, so the assigned style or the caller has to supply that.
            AllowsTransparency = true;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // TryFindResource returns null for a missing key, and the as-cast yields null for a
            // resource that is not a Style; either way Style becomes null instead of throwing.
            this.Style = Application.Current.TryFindResource("DefaultWindowStyle") as Style;
            // Caps the height at the work area plus 14 units; with a work area 1040 units high,
            // the window can be at most 1054 units tall.
            this.MaxHeight = SystemParameters.WorkArea.Height + 12 + 2;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // DragMove needs the left button to be pressed, which holds inside this handler; it
            // returns only after the button is released.
            this.DragMove();

        }

    }

}
