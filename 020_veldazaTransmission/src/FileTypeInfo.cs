using veldaza.DallaVel.Model;

namespace veldaza.Transmission
{
    /// <summary>
    /// One entry of the teacher client's file-type table: an extension, its kind and type, the
    /// resource type the platform stores (ResType), and the icons of the list and tile views.
    /// </summary>
    public class FileTypeInfo
    {
        public string Extend { get; set; }
        public FileEnum fileEnum { get; set; }
        public FileTypeEnum fileTypeEnum { get; set; }
        public string Description { get; set; }
        public string ResType { get; set; }
        public string ListIcon { get; set; }
        public string TileIcon { get; set; }
    }
}
