namespace veldaza.DallaVel.TrainingCenter
{
    /// <summary>
    /// The buttons of MagicCube, each the "MagicControl" number the main window acts on.
    /// </summary>
    public enum MModuleKeys
    {
        虚拟设备 = 11,
        实训课程 = 15,
        我的课程 = 13,
        登入管理 = 62,
        启用最小 = 98,
        退出系统 = 99
    }
}
