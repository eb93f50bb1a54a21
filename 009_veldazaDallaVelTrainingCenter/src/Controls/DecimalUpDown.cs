// Stands in for the toolkit's DecimalUpDown (Extended WPF Toolkit), which is not served: only what
// 009's exam form uses.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.TrainingCenter.Controls
{
    /// <summary>
    /// 数字输入框: a text box for a decimal number (Value is null while the text is none), which
    /// the up and down keys raise and lower by 1.
    /// </summary>
    public class DecimalUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(decimal?), typeof(DecimalUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DecimalUpDown)d).ShowValue()));

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private decimal? Typed()
        {
            decimal value;
            return decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value) ? value : (decimal?)null;
        }

        /// <summary>A new Value replaces the text unless the text already reads as that value.</summary>
        private void ShowValue()
        {
            if (Typed() != Value)
                Text = Value?.ToString(CultureInfo.CurrentCulture) ?? "";
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Value = Typed();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Value = (Value ?? 0) + (e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
        }
    }
}
