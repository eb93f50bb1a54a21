/*
 * Carries the paging, keyword, type, enterprise and tag-id filters of a resource-package search as
 * public fields.
 */
using ssk.Model;

namespace veldaza.DallaVel.WPF.Model.CloudResource
{
    public class SearchResPackageParam
    {
        public int resPackageID;
        public string keyWord;
        public string resType;
        public int enterpriseId;
        public int pageIndex;
        public int pageSize;
        public string tagIds;
    }
}
