namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// The kinds of file in the teacher client's file-type table. Its screens name some kinds in
    /// several ways (the table's lower-case names, and the upper-case ones of the resource
    /// library's type buttons); Banner is the buttons' "all types".
    /// </summary>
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
        directory,
        Banner,
        Word = word,
        Doc = word,
        doc = word,
        Excel = excel,
        XLS = excel,
        xls = excel,
        PPt = ppt,
        PPT = ppt,
        Pdf = pdf,
        PDF = pdf,
        Video = video,
        MP4 = video,
        Unity3d = unity3d,
        Flash = flash,
        FLASH = flash,
        Picture = img,
        PNG = img,
        Image = img,
        Image_Res = img,
        Img = img,
        Other = other,
        Unknown = other,
        unknow = other,
        xxx = other,
        Folder = directory,
        /// <summary>A course package's project (a folder of it), and its micro-lessons (videos), as a task's import picks them.</summary>
        Project = directory,
        Micro = video
    }
}
