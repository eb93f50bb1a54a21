using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// One navigation entry. NavigateCommand is bound by the view for clicks on it.
    /// </summary>
    public class NavigateModel
    {
        /// <summary>
        /// 导航ID
        /// </summary>
        public int ID { get; set; }

        public int DirectoryType { get; set; }
        /// <summary>
        /// 资源组名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 点击导航命令
        /// </summary>
        public ICommand NavigateCommand { get; set; }
    }
}
