using Newtonsoft.Json;

namespace veldaza.DallaVel.WPF.Model.QuestionBank
{
    /// <summary>
    /// 题库模型
    /// </summary>
    public class QuestionBankOutModel
    {
        /// <summary>
        /// 题目Id
        /// </summary>
        public string KeyId { get; set; }
        /// <summary>
        /// 题目
        /// </summary>
        public string QuestionStem { get; set; }
        /// <summary>
        /// 答案
        /// </summary>
        public string Answer { get; set; }       
        /// <summary>
        /// 解析
        /// </summary>
        public string Analysis { get; set; }   
        /// <summary>
        /// 知识点
        /// </summary>
        public string Knowledge { get; set; }
    }
}
