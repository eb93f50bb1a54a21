namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.AutoTest
{
    /// <summary>
    /// Request for questions under the knowledge point StructId. All is an int rather than a bool.
    /// </summary>
    public class StuctKnowledgeGetQuestionModel
    {
        /// <summary>
        /// 知识点Id
        /// </summary>
        public int StructId { get; set; }

        /// <summary>
        /// 知识点名称集合
        /// </summary>
        public string[] Knowledge { get; set; }

        /// <summary>
        /// 是否统筹其它
        /// </summary>
        public int All { get; set; }
    }
}
