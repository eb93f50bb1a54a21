using System.Collections.Generic;
using veldaza.DallaVel.Model.WebModel;

namespace veldaza.Communication.Services.Model
{
    /// <summary>
    /// 标签分类
    /// </summary>
    public class VECTagTypeModel
    {
        /// <summary>
        /// 标签分类Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 标签分类名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 教育行业专业Id
        /// </summary>
        public int MajorId { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// 企业Id
        /// </summary>
        public int EnterpriseId { get; set; }

        /// <summary>
        /// 标签列表
        /// </summary>
        public IList<VECTagModel> VECTags
        {
            // Filled when read through "GetFullDataVECTags"; in the add, update and delete calls
            // it is left null.
            get;
            set;
        }
    }
}
