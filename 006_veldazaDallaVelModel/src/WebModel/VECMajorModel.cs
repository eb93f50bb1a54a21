using System;

namespace veldaza.DallaVel.Model.WebModel
{
    /// <summary>
    /// 教育行业专业 (a node of the major tree; ParentId 0 at the top). Serializable, as the
    /// MajorInfo that wraps it is.
    /// </summary>
    [Serializable]
    public class VECMajorModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ParentId { get; set; }
        public int EnterpriseId { get; set; }
        public bool IsDel { get; set; }
        public long UpdateTime { get; set; }
    }
}
