namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 雷达图实体
    /// </summary>
    public class RadarMap
    {
        /// <summary>
        /// 操作过程对象
        /// </summary>
        public RadarItem OperatingProcess
        {
            // Every area starts null until it is filled, so check for null before drawing the
            // chart.
            get;
            set;
        }

        /// <summary>
        /// 操作规范对象
        /// </summary>
        public RadarItem OperationSpecification
        {
            get;
            set;
        }

        /// <summary>
        /// 安全规范对象
        /// </summary>
        public RadarItem SafetySpecification
        {
            get;
            set;
        }

        /// <summary>
        /// 时间控制对象
        /// </summary>
        public RadarItem TimeControl
        {
            // Each property holds one of the five chart areas; its RadarItem carries the score,
            // weight and evaluation items for that axis.
            get;
            set;
        }

        /// <summary>
        /// 工具使用对象
        /// </summary>
        public RadarItem ToolUse
        {
            get;
            set;
        }
    }
}
