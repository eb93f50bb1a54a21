namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>A question of a work page.</summary>
    public interface IQuestionInfo
    {
        CubeQuestionPatternEnum Pattern { get; }
    }
}
