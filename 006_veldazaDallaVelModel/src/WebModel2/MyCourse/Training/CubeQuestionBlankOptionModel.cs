namespace veldaza.DallaVel.Model.WebModel2.MyCourse.Training
{
    /// <summary>
    /// 填空题答案: one accepted answer of a completion question.
    /// </summary>
    public class CubeQuestionBlankOptionModel
    {
        public string Answer { get; set; }
        public int ShowOrder { get; set; }
    }
}
