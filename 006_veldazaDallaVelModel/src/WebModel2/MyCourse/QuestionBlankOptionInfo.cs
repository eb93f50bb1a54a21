namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>The answer of one blank of a fill-in question.</summary>
    public class QuestionBlankOptionInfo
    {
        public string Answer { get; set; }
    }
}
