using System.Collections.Generic;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 雷达图历史对象
    /// </summary>
    public class RadarItem
    {
        /// <summary>
        /// 评估项Item集合
        /// </summary>
        public List<RadarEvaluativeItem> EvaluativeItemList
        {
            // The list starts null, not empty, so check it before counting or looping.
            get;
            set;
        }

        /// <summary>
        /// 是否符合标准
        /// </summary>
        public bool IsStandard
        {
            get;
            set;
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 评估项数目
        /// </summary>
        public int PointCount
        {
            // PointCount is stored separately from the list and is never compared with its length.
            get;
            set;
        }

        /// <summary>
        /// 雷达值
        /// </summary>
        public double RadarValue
        {
            // RadarValue, Score and TotalScore are stored as given; nothing here derives one from
            // another.
            get;
            set;
        }

        /// <summary>
        /// 得分
        /// </summary>
        public double Score
        {
            get;
            set;
        }

        /// <summary>
        /// 总分
        /// </summary>
        public double TotalScore
        {
            get;
            set;
        }

        /// <summary>
        /// 权重
        /// </summary>
        public string Weight
        {
            // Weight is text and must be parsed before it is used in any calculation.
            get;
            set;
        }
    }
}
