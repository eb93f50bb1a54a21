/*
 * Plain settable properties for one step: describing texts, a score pair, a standard flag, a time
 * count and the ErrorInfo JSON text.
 */
namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 学生操作步骤记录
    /// </summary>
    public class RecordStepModel
    {
        public string StepInfo { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Score and FullScore are independent doubles; nothing here keeps Score within FullScore.
        /// </summary>
        public double Score { get; set; }
        public double FullScore { get; set; }
        public bool IsStandard { get; set; }
        public int OperateTime { get; set; }
        public string ToolUse { get; set; }
        public string WorkingOrder { get; set; }
        /// <summary>错误信息: JSON of the step's errors ([{ErrorMessage, ErrorPoint}]).</summary>
        public string ErrorInfo { get; set; }
    }
}
