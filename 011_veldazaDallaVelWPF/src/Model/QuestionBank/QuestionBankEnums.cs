namespace veldaza.DallaVel.WPF.Model.QuestionBank
{
    /// <summary>题型 of the question bank.</summary>
    public enum CubeQuestionPatternEnum
    {
        单选题,
        多选题,
        判断题,
        填空题,
        文本,
        图片
    }

    /// <summary>认知程度, as the server's question configuration numbers it.</summary>
    public enum CognitionEnum
    {
    }

    /// <summary>Kind of question bank, as the server numbers it.</summary>
    public enum QuestionBankTypeEnum
    {
    }
}
