namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>
    /// 题型, numbered as the exercise editor numbers its item types.
    /// </summary>
    public enum CubeQuestionPatternEnum
    {
        SingleChoice = 0,
        MultipleChoice = 1,
        Judgement = 2,
        Filling = 3,
        DocumentOnly = 4,
        PictureOnly = 5
    }
}
