/*
 * Validates a WPF input as a duration, accepting only a positive whole number and otherwise
 * returning an error message.
 */
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// 时长验证
    /// </summary>
    public class ComboBoxTextRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string str = value.ToString();
            // An optional leading plus is allowed but no leading zero: 12 and +5 pass, while 0,
            // 05, -3 and 1.5 fail.
            string pattern = "^\\+?[1-9][0-9]*$";
            if (Regex.IsMatch(str, pattern, RegexOptions.Compiled))
            {
                return new ValidationResult(true, null);
            }
            else
            {
                return new ValidationResult(false, "请输入正确的时长");
            }
        }
    }
}
