using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// Plain navigation entry with no change notification. NavigateType and Level both start at 1,
    /// meaning a file at the first level.
    /// </summary>
    public class NavigateModelDel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 导航类型 1 文件  2 课程包  3 主课
        /// </summary>
        public int NavigateType { get; set; } = 1;
        
        /// <summary>
        /// 层级 1表示第一级
        /// </summary>
        public int Level { get; set; } = 1;

        /// <summary>
        /// 导航地址命令
        /// </summary>
        public ICommand NavigateCommand { get; set; }

        public ContentControl ContentControl { get; set; } 
    }
}
