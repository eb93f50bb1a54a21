namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>
    /// 题型, numbered as the exercise editor numbers its item types. The teacher client's work
    /// pages name them in their own ways (Single, SingleElect ...), and also hold news and
    /// translation items, which take no number in the page.
    /// </summary>
    public enum CubeQuestionPatternEnum
    {
        SingleChoice = 0,
        MultipleChoice = 1,
        Judgement = 2,
        Filling = 3,
        DocumentOnly = 4,
        PictureOnly = 5,
        news = 6,
        translate = 7,
        Single = SingleChoice,
        SingleElect = SingleChoice,
        Multiple = MultipleChoice,
        MultiElect = MultipleChoice,
        Judge = Judgement,
        Fill = Filling,
        FillSpace = Filling,
        Document = DocumentOnly
    }
}
