/*
 * Carries a batch of resource or directory entries, each with id and type, to delete together.
 */
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    //批量删除资源
    public class DeleteResourcesModel
    {
        public List<CopyResourceModel> ResourseLists { get; set; }
    }
}
