/*
 * Plain settable properties for one entry: a numeric id, plus code, name, size, thumbnail and
 * version, all kept as text.
 */
namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 试验箱(虚拟教具)资源
    /// </summary>
    public class UserVbDes
    {
        public int vbId { get; set; }
        public string vbCode { get; set; }
        public string vbName { get; set; }
        public string vbSize { get; set; }
        public string vbThumbnail { get; set; }
        public string vbVer { get; set; }
    }
}
