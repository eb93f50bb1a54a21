namespace veldaza.DallaVel.WPF.Model.TrainingTask
{
    /// <summary>题型 of a training report's questions.</summary>
    public enum CubeQuestionPatternEnum
    {
        Single,
        Multi,
        Judge,
        Blank,
        Reply,
        Step,
        Table,
        Text,
        Image
    }

    /// <summary>State of a training task.</summary>
    public enum CubeStatusEnum
    {
        未开始,
        进行中,
        已结束
    }

    /// <summary>How a training task's groups work.</summary>
    public enum PTGroupTypeEnum
    {
        UnderLine
    }

    /// <summary>State of a student's training report.</summary>
    public enum PTReportStateEnum
    {
        UnReply,
        Save,
        Submit,
        SubmitIMG,
        SubmitNotGraded,
        SubmitGraded
    }

    /// <summary>How a blank of a report question is answered.</summary>
    public enum BankEnum
    {
        Answer,
        Text,
        TextBox
    }

    /// <summary>How a blank's answer is matched.</summary>
    public enum BlkAnswerTypeEnum
    {
        文本匹配,
        数字范围
    }

    /// <summary>Whether a blank is graded by hand or automatically.</summary>
    public enum BlkGradeTypeEnum
    {
        手动,
        自动
    }

    /// <summary>Scoring rule of a blank, as the server numbers it.</summary>
    public enum BlkScoreRuleEnum
    {
    }
}
