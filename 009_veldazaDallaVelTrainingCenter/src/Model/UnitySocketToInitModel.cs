/*
 * Plain data classes with only auto-properties and no change notification. They are a start-up
 * record naming the user, task, mode and exam time, a per-step record of scores and standards, and
 * a radar evaluation item that holds a list of named detail values.
 */
using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// Every field, ids and time included, is a string, so numeric ids and times must be formatted
    /// as text before assignment.
    /// </summary>
    public class UnitySocketToInitModel
    {
        public string ExamTime { get; set; }
        public string Mode { get; set; }
        public string TaskID { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// Fields mirror ResultStepModel, but IsStandard is a bool here and a string there. Area,
    /// Dimension, RadarValue and the tool settings have no counterpart, so copying between the two
    /// needs a conversion.
    /// </summary>
    public class UnitySocketStepModel
    {
        /// <summary>
        /// 规范描述
        /// </summary>
        public string DataRecord { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// 维度
        /// </summary>
        public string Dimension { get; set; }

        /// <summary>
        /// 区域
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public List<ErrorInfo> ErrorInfo { get; set; }
        /// <summary>
        /// 理论得分
        /// </summary>
        public double FullScore { get; set; }
        /// <summary>
        /// 是否规范
        /// </summary>
        public bool IsStandard { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public int OperateTime { get; set; }
        /// <summary>
        /// 操作规范
        /// </summary>
        public string OperationStandard { get; set; }
        /// <summary>
        /// 雷达得分
        /// </summary>
        public double RadarValue { get; set; }
        /// <summary>
        /// 得分
        /// </summary>
        public double Score { get; set; }
        /// <summary>
        /// 步骤信息
        /// </summary>
        public string StepInfo { get; set; }
        /// <summary>
        /// 工具角度设置
        /// </summary>
        public string ToolAngleSet { get; set; }
        /// <summary>
        /// 工具使用
        /// </summary>
        public string ToolUse { get; set; }
        /// <summary>
        /// 工具值设置
        /// </summary>
        public string ToolValueSet { get; set; }
        /// <summary>
        /// 作业顺序
        /// </summary>
        public string WorkingOrder { get; set; }
    }

    /// <summary>
    /// One named value inside a radar item, with its own standard flag and a SumValue kept apart
    /// from Value.
    /// </summary>
    public class RadarEvaluativeDetail
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public bool IsStandard { get; set; }
        public double SumValue { get; set; }
    }
    public class RadarEvaluativeItem
    {
        public int Count { get; set; }
        public string Description { get; set; }
        public string Dimension { get; set; }
        public int EvaluativeType { get; set; }
        public double FullScore { get; set; }
        /// <summary>
        /// Typed as object, so it can hold any value and callers must cast it back.
        /// </summary>
        public object Handle { get; set; }
        public int Index { get; set; }
        public bool IsStandard { get; set; }
        public string Name { get; set; }
        public double RadarValue { get; set; }
        public double Score { get; set; }
        /// <summary>
        /// Null until assigned; nothing here initialises the list.
        /// </summary>
        public List<RadarEvaluativeDetail> Details { get; set; }
    }
        
}
