namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>An option of a question, as an option row copies it.</summary>
    public interface IQuestionOptionInfo
    {
    }
}
