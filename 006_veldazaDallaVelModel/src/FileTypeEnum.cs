namespace veldaza.DallaVel.Model
{
    /// <summary>The kinds of file in the teacher client's file-type table.</summary>
    public enum FileTypeEnum
    {
        word,
        excel,
        ppt,
        pdf,
        video,
        unity3d,
        flash,
        img,
        other,
        workPage,
        Exercises,
        Training,
        Testing,
        directory
    }
}
