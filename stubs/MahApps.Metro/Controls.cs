// Stands in for MahApps.Metro (not served): only what the exercise editor (012) calls, on plain WPF.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The editor's window base: a plain WPF window here, without the Metro chrome.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// A number box: Value is the number shown, null when the box is empty. Every change of Value
    /// goes through OnValueChanged, which subclasses override.
    /// </summary>
    public class NumericUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((NumericUpDown)d).OnValueChanged((double?)e.OldValue, (double?)e.NewValue)));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected virtual void OnValueChanged(double? oldValue, double? newValue)
        {
        }
    }
}
