/*
 * Lets an interaction trigger run an ICommand and pass it the sender, the event arguments and a
 * bound parameter, bundled in one ExCommandParameter. When the trigger fires,
 * ExInvokeCommandAction uses its Command property if that is set. Otherwise it searches the
 * attached element's public instance properties for an ICommand whose name equals CommandName. The
 * command runs only if CanExecute accepts the same bundle.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace veldaza.CloudCude.Evaluate.Control
{
    public class ExCommandParameter
    {
        public DependencyObject Sender { get; set; }
        public EventArgs EventArgs { get; set; }
        public object Parameter { get; set; }

    }
    public class ExInvokeCommandAction : TriggerAction<DependencyObject>
    {
        private string commandName;

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ExInvokeCommandAction), null);

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ExInvokeCommandAction), null);

        /// <summary>
        /// Stored in a plain field wrapped in the Freezable read and write preambles, so it cannot
        /// be bound. WritePreamble throws on a frozen instance, and WritePostscript raises the
        /// change notification.
        /// </summary>
        public string CommandName
        {
            get
            {
                this.ReadPreamble();
                return this.commandName;
            }
            set
            {
                if (this.CommandName != value)
                {
                    base.WritePreamble();
                    this.commandName = value;
                    base.WritePostscript();
                }
            }
        }

        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return this.GetValue(CommandParameterProperty); }
            set { this.SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// parameter is whatever the trigger passes, usually the event arguments; a value that is
        /// not an EventArgs ends up as null in EventArgs. Nothing happens while no element is
        /// attached.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (this.AssociatedObject != null)
            {
                ICommand commandImpl = this.ResolveCommand();
                ExCommandParameter commandParameter = new ExCommandParameter()
                {
                    Sender = this.AssociatedObject,
                    Parameter = this.GetValue(CommandParameterProperty),
                    EventArgs = parameter as EventArgs
                };
                if (commandImpl != null && commandImpl.CanExecute(commandParameter))
                {
                    commandImpl.Execute(commandParameter);
                }
            }
        }

        /// <summary>
        /// A non-null Command always wins over CommandName.
        /// </summary>
        private ICommand ResolveCommand()
        {
            ICommand result = null;
            if (this.Command != null)
            {
                result = this.Command;
            }
            else if (this.AssociatedObject != null)
            {
                PropertyInfo[] properties = this.AssociatedObject.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                // The loop does not stop at a match, so when several properties match, the last
                // one in reflection order is used. A null CommandName matches nothing and leaves
                // the result null.
                foreach (PropertyInfo info in properties)
                {
                    if (typeof(ICommand).IsAssignableFrom(info.PropertyType) && string.Equals(info.Name, this.CommandName, StringComparison.Ordinal))
                    {
                        result = (ICommand)info.GetValue(this.AssociatedObject, null);
                    }
                }
            }
            return result;
        }
    }
}
