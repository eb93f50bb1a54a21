/*
 * Keeps an attached string and a PasswordBox's Password in step both ways: a new attached value is
 * written into the box, and each change typed in the box is written back with SetPassword, which
 * the two-way default binding then passes on to the source.
 */
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.Controls
{
    /// <summary>
    /// PasswordHelper.Password: a bindable password for a PasswordBox, whose own Password can't be bound.
    /// </summary>
    public static class PasswordHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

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
            var box = (PasswordBox)d;
            // Unhooking first stops the write to box.Password from raising PasswordChanged and
            // calling SetPassword again, and the remove-then-add pair leaves exactly one handler;
            // the box is only hooked once the attached value first changes.
            box.PasswordChanged -= PasswordChanged;
            if (box.Password != (string)e.NewValue)
                box.Password = (string)e.NewValue ?? string.Empty;
            box.PasswordChanged += PasswordChanged;
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            SetPassword(box, box.Password);
        }
    }
}
