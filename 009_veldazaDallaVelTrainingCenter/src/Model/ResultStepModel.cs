/*
 * Result of one step of a task: its index, time, score, full score, tool use, order and
 * description, plus a list of ErrorInfo message-and-point pairs. IsStandard is text here, whereas
 * UnitySocketStepModel holds a bool.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    public class ResultStepModel : ObservableObject
    {
        private bool isError;

        public List<ErrorInfo> ErrorInfo { get; set; }


        /// <summary>
        /// 步骤序号
        /// </summary>
        public string Index { get; set; }

        /// <summary>
        /// Only IsError notifies, and it is set on its own; nothing derives it from whether
        /// ErrorInfo is empty.
        /// </summary>
        public bool IsError
        {
            get
            {
                return isError;
            }
            set
            {
                isError = value;
                RaisePropertyChanged(() => IsError);
            }
        }

        /// <summary>
        /// 操作时间(秒)
        /// </summary>
        public int OperateTime { get; set; }

        /// <summary>
        /// 分数
        /// </summary>
        public double Score { get; set; }

        /// <summary>
        /// 步骤信息
        /// </summary>
        public string StepInfo { get; set; }

        /// <summary>
        /// 工具使用
        /// </summary>
        public string ToolUse { get; set; }

        /// <summary>
        /// 作业顺序
        /// </summary>
        public string WorkingOrder { get; set; }
        /// <summary>
        /// 得分
        /// </summary>
        public double FullScore { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 是否规范
        /// </summary>
        public string IsStandard { get; set; }
    }

    /// <summary>
    /// A message-and-point pair used by both this model and UnitySocketStepModel, so error lists
    /// can pass between them unchanged.
    /// </summary>
    public class ErrorInfo
    {
        public string ErrorMessage { get; set; }
        public string ErrorPoint { get; set; }
    }
}
