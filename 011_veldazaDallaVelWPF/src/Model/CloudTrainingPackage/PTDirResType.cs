namespace veldaza.DallaVel.WPF.Model.CloudTrainingPackage
{
    /// <summary>Kind of a resource in a training package's folder.</summary>
    public enum PTDirResType
    {
        GuideManual,
        SkillVideo,
        WorkPage,
        PTReport
    }
}
