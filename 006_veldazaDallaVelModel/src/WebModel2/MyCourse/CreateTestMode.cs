namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>How a test's questions are put together.</summary>
    public enum CreateTestMode
    {
        手动组卷
    }
}
