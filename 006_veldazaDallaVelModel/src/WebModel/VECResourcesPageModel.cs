using System.Collections.Generic;

namespace veldaza.DallaVel.Model.WebModel
{
    /// <summary>
    /// 共享资源库的资源 (sent on upload and update, read in the resource list)
    /// </summary>
    public class VECResourcesPageModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The file extension with its dot, e.g. ".docx".
        /// </summary>
        public string Type { get; set; }
        public string ResType { get; set; }
        public int Size { get; set; }
        public string ServerPath { get; set; }
        public string HttpPath { get; set; }
        public string PicturePath { get; set; }
        public int MajorId { get; set; }
        public int MajorId2 { get; set; }
        public int EnterpriseId { get; set; }
        public int Creator { get; set; }
        public IList<VECTagModel> VECTagModels { get; set; }
    }
}
