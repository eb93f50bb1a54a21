namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>An option of a choice question, and whether it is a right answer.</summary>
    public class QuestionOptionInfo : IQuestionOptionInfo
    {
        public string Name { get; set; }
        public bool IsAnswer { get; set; }
    }
}
