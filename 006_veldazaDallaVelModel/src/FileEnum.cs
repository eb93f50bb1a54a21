namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// Whether an entry of the teacher client's file-type table is a resource or a folder. The
    /// platform's records use the same numbers in their Type (0 folder, 1 resource).
    /// </summary>
    public enum FileEnum
    {
        fileDirectory = 0,
        fileResource = 1
    }
}
