namespace veldaza.DallaVel.WPF
{
    /// <summary>The kinds of a course task, by the numbers the platform and the task files use.</summary>
    public enum TaskType
    {
        练习 = 1,
        小组测评 = 2,
        课堂互动 = 3,
        测试 = 4
    }
}
