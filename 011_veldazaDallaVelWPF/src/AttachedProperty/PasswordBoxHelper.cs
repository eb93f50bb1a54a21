using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.AttachedProperty
{
    /// <summary>
    /// A PasswordBox's password as a property that binds: what is typed goes to the source, and a
    /// value set on the source (a remembered password, or clearing it) shows in the box.
    /// </summary>
    public static class PasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        public static string GetPassword(DependencyObject d)
        {
            return (string)d.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject d, string value)
        {
            d.SetValue(PasswordProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;
            if (box == null)
            {
                return;
            }
            box.PasswordChanged -= PasswordBox_PasswordChanged;
            string value = (string)e.NewValue ?? "";
            if (box.Password != value)
            {
                box.Password = value;
            }
            box.PasswordChanged += PasswordBox_PasswordChanged;
        }

        private static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            SetPassword(box, box.Password);
        }
    }
}
