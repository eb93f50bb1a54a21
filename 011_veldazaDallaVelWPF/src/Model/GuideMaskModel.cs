namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// Marked serializable. Every overlay flag starts false until it is set.
    /// </summary>
    [System.SerializableAttribute()]
    public class GuideMaskModel
    {
        /// <summary>
        /// 课程套餐构建课程引导蒙版开启状态
        /// </summary>
        public bool IsCoursePackageBuildCourseMask { get; set; } = false;

        /// <summary>
        /// 新建电子课本引导蒙版开启状态
        /// </summary>
        public bool IsNewECourse { get; set; } = false;

        /// <summary>
        /// 创建电子教材引导蒙版开启状态
        /// </summary>
        public bool IsECourseMask { get; set; } = false;

        /// <summary>
        /// 课程空间创建本班引导蒙版开启状态
        /// </summary>
        public bool IsCourseSpaceMask { get; set; } = false;
    }
}
