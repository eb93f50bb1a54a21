using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

// CustomerWindow's look (title bar and frame) is its default style in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace veldaza.UILibrary.Controls
{
    /// <summary>
    /// A borderless window with its own title bar: the title, minimize and maximize buttons (hidden
    /// unless made visible) and a close button that calls CloseWindow(). The bar drags the window.
    /// </summary>
    public class CustomerWindow : Window
    {
        public static readonly DependencyProperty CaptionHeightProperty = DependencyProperty.Register(
            "CaptionHeight", typeof(double), typeof(CustomerWindow), new PropertyMetadata(40d));

        public static readonly DependencyProperty MaximizedVisibilityProperty = DependencyProperty.Register(
            "MaximizedVisibility", typeof(Visibility), typeof(CustomerWindow), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty MinimizedVisibilityProperty = DependencyProperty.Register(
            "MinimizedVisibility", typeof(Visibility), typeof(CustomerWindow), new PropertyMetadata(Visibility.Collapsed));

        static CustomerWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomerWindow), new FrameworkPropertyMetadata(typeof(CustomerWindow)));
        }

        /// <summary>Height of the title bar; 0 hides it.</summary>
        public double CaptionHeight
        {
            get { return (double)GetValue(CaptionHeightProperty); }
            set { SetValue(CaptionHeightProperty, value); }
        }

        public Visibility MaximizedVisibility
        {
            get { return (Visibility)GetValue(MaximizedVisibilityProperty); }
            set { SetValue(MaximizedVisibilityProperty, value); }
        }

        public Visibility MinimizedVisibility
        {
            get { return (Visibility)GetValue(MinimizedVisibilityProperty); }
            set { SetValue(MinimizedVisibilityProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Caption") is UIElement caption)
            {
                // Handled, so a window's own OnMouseLeftButtonDown does not drag a second time.
                caption.MouseLeftButtonDown += (s, e) => { DragMove(); e.Handled = true; };
            }
            if (GetTemplateChild("PART_Close") is Button close)
            {
                close.Click += (s, e) => CloseWindow();
            }
            if (GetTemplateChild("PART_Maximize") is Button maximize)
            {
                maximize.Click += (s, e) => WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            }
            if (GetTemplateChild("PART_Minimize") is Button minimize)
            {
                minimize.Click += (s, e) => WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// What the title bar's close button does; closes the window unless overridden.
        /// </summary>
        protected virtual void CloseWindow()
        {
            Close();
        }
    }
}
