using System.Windows;

namespace veldaza.DallaVel.Use
{
    /// <summary>
    /// e用：启动主窗口（MainWindow 也建一个不显示的 PenStyles 窗口，所以关主窗口即退出）
    /// </summary>
    public partial class App : Application
    {
    }
}
