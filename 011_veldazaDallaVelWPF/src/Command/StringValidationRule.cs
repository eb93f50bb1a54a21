using System.Globalization;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.Command
{

    /// <summary>
    /// 字符串验证
    /// </summary>
    /// <example>
    /// 多行字符串
    /// <TextBox
    ///         Grid.Column="2"
    ///         Grid.Row="1"
    ///         Padding="2"
    ///         VerticalContentAlignment="Top"
    ///         Text="{Binding}"
    ///         TextWrapping="WrapWithOverflow" >
    ///         <Binding.ValidationRules>
    ///             <command:StringValidationRule />
    ///          </Binding.ValidationRules>
    ///      </TextBox>
    /// </example>
    public class StringValidationRule : ValidationRule
    {
        #region 方法

        /// <summary>
        /// 重写
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // 空值表示通过验证
            // 因为空值意味着绑定没有限制
            // 将验证放到了绑定的DTO实体属性中
            if (value == null || !string.IsNullOrEmpty(value.ToString()))
            {
                return new ValidationResult(true, null);
            }

            // A false result puts this message into Validation.Errors of the bound element, where
            // an error template can show it.
            return new ValidationResult(false, "值不能为空");
        }

        #endregion
    }
}
