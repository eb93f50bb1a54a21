using System.Collections.Generic;
using veldaza.DallaVel.Model.WebModel2.MyCourse.Training;

namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 习题: one question of an exercise as the platform stores it. Pattern is the editor's item
    /// type (0 single choice ... 5 picture); Score counts for choice and true/false questions.
    /// </summary>
    public class CubeQuestionModel
    {
        public string Name { get; set; }
        public int Pattern { get; set; }
        public decimal Score { get; set; }
        public int ShowOrder { get; set; }
        public string Url { get; set; }
        public bool JudgeAnswer { get; set; }
        public List<CubeQuestionOptionModel> Options { get; set; }
        public List<CubeQuestionBlankOptionModel> BlankOption { get; set; }
    }

    /// <summary>
    /// 习题选项: one option of a choice question.
    /// </summary>
    public class CubeQuestionOptionModel
    {
        public string Name { get; set; }
        public int ShowOrder { get; set; }
        public bool IsAnswer { get; set; }
        public string Url { get; set; }
    }
}
