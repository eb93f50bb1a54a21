namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// Whether an entry is a folder or a resource. The platform's records use the same numbers in
    /// their Type (0 folder, 1 resource); the teacher client's screens name them in several ways
    /// (Folder, Dir, Directory; File, Resource, Resouce). Its lists also hold work papers and
    /// packages, and its resource rows tell local files, online resources and activity projects apart.
    /// </summary>
    public enum FileEnum
    {
        fileDirectory = 0,
        Folder = 0,
        Dir = 0,
        Directory = 0,
        fileResource = 1,
        File = 1,
        Resource = 1,
        Resouce = 1,
        WorkPaper = 2,
        Package = 3,
        Local = 4,
        Online = 5,
        ActivitiProject = 6
    }
}
