using System.Collections.Generic;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.Core.LocalData
{
    /// <summary>
    /// 实训室: a local folder of downloaded training tools.
    /// </summary>
    public class RealiaFolderModel
    {
        public int FolderId { get; set; }
        public string FolderName { get; set; }
        public List<UserVbDes> VbList { get; set; } = new List<UserVbDes>();
    }

    /// <summary>
    /// 实训室名称: a room the school is licensed for.
    /// </summary>
    public class VirtualRoomModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
