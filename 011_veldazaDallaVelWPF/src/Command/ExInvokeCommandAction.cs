/*
 * Lets a XAML trigger run a command, passing it the sender, the event arguments and a bound
 * parameter together in one ExCommandParameter. When the trigger fires, Invoke first resolves the
 * command. The Command dependency property is used when it is set. Otherwise the attached element
 * is searched by reflection for a public ICommand property named CommandName. The command runs
 * only when CanExecute accepts that same parameter object.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace veldaza.DallaVel.WPF.Command
{
    /// <summary>
    ///  扩展UI访问的命名与ViewModel数据交换的方法
    /// </summary>
    public class ExInvokeCommandAction : TriggerAction<DependencyObject>
    {

        #region 私有字段及附加属性
         
        string commandName;
        /// <summary>
        ///  按名称从UI获取绑定命令
        /// </summary>
        public string CommandName
        {
            // ReadPreamble and WritePreamble check access and the frozen state before the plain
            // field is touched. WritePostscript then raises the change notification.
            get
            {
                base.ReadPreamble();
                return commandName;
            }
            set
            {
                // Assigning the current name again is skipped, so no change notification is
                // raised.
                if (CommandName != value)
                {
                    base.WritePreamble();
                    commandName = value;
                    base.WritePostscript();
                }
            }
        }
        /// <summary>
        ///  Command绑定命令属性
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ExInvokeCommandAction), null);
        /// <summary>
        ///  Command实例  
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        /// <summary>
        ///  Command 参数绑定属性
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(ExInvokeCommandAction), null);
        /// <summary>
        ///  Command参数
        /// </summary>
        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }
        #endregion
       
        /// <summary>
        ///  执行Command
        /// </summary>
        /// <param name="parameter"></param>
        protected override void Invoke(object parameter)
        {
            if (AssociatedObject != null)
            {
                ICommand command = ResolveCommand();
                // EventArgs becomes null when the trigger passes something that is not an
                // EventArgs.
                ExCommandParameter params_obj = new ExCommandParameter()
                {
                    Sender = AssociatedObject,
                    Parameter = GetValue(CommandParameterProperty),
                    EventArgs = parameter as System.EventArgs
                };
                // Nothing runs when no command was found or CanExecute returns false.
                if (command != null && command.CanExecute(params_obj))
                {
                    command.Execute(params_obj);
                }
            }
        }
        /// <summary>
        ///  反射方式获取当前控件绑定Command实例
        /// </summary>
        /// <returns></returns>
        private ICommand ResolveCommand()
        {
            ICommand command = null;
            // An explicitly bound Command takes precedence over CommandName.
            if (this.Command != null)
            {
                command = this.Command;
            }
            else
            {
                if (AssociatedObject != null)
                {
                    Type type = AssociatedObject.GetType();
                    PropertyInfo[] propertys = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    foreach (PropertyInfo p in propertys)
                    {
                        // The name comparison is ordinal and case-sensitive. If no property
                        // matches, or CommandName is null, command stays null.
                        if (typeof(ICommand).IsAssignableFrom(p.PropertyType) &&
                            string.Equals(p.Name, CommandName, StringComparison.Ordinal))
                        {
                            command = (ICommand)p.GetValue(AssociatedObject, null);
                        }
                    }
                }
            }
            return command;
        }
    }
}
