using System.Windows;
namespace veldaza.DallaVel.WPF.Command
{
    /// <summary>
    ///  命令参数实体类
    /// </summary>
    public class ExCommandParameter
    {
        /// <summary>
        ///  当前对绑定控件实例
        /// </summary>
        public DependencyObject Sender { get; set; }

        /// <summary>
        ///  当前控件事件参数
        /// </summary>
        public System.EventArgs EventArgs { get; set; }
        /// <summary>
        ///  绑定命令的参数
        /// </summary>
        public object Parameter { get; set; }
    }
}
