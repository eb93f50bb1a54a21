namespace veldaza.DallaVel.WPF.Model.QuestionBank
{
    /// <summary>
    /// Plain data for a chart point; rate is not computed from Count here.
    /// </summary>
    public class RadarCognitionModel
    {
        /// <summary>
        /// 认知维度
        /// </summary>
        public CognitionEnum Cognition { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// 比率
        /// </summary>
        public double rate { get; set; }
    }
}
