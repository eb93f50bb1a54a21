using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// Not observable: no property raises change notification, so build the whole object before
    /// binding it. RadarVisibility defaults to Visible, the zero value of Visibility.
    /// </summary>
    public class RadarModel
    {
        /// <summary>
        /// 操作流程
        /// </summary>
        public double OperatingProcess { get; set; }
        /// <summary>
        /// 操作规范
        /// </summary>
        public double OperationSpecification { get; set; }
        /// <summary>
        /// 雷达名称
        /// </summary>
        public string RadarName { get; set; }
        /// <summary>
        /// 雷达Dispaly
        /// </summary>
        public Visibility RadarVisibility { get; set; }
        /// <summary>
        /// 安全规范
        /// </summary>
        public double SafetySpecification { get; set; }
        /// <summary>
        /// 时间管理
        /// </summary>
        public double TimeControl { get; set; }
        /// <summary>
        /// 工具应用
        /// </summary>
        public double ToolUse { get; set; }
    }
}
