namespace veldaza.DallaVel.WPF.Virtualizing
{
    /// <summary>
    /// One page of the resource library's search: the major and its child major, the resource type,
    /// the school, the keyword, the tags (ids joined by commas), whose resources (customerId, when
    /// only one's own are asked) and whether public ones are included.
    /// </summary>
    public class SearchParam
    {
        public string majorid;
        public string majorid2;
        public string resType;
        public int enterpriseId;
        public int customerId;
        public string keyWord;
        public string tagIds;
        public int pageSize;
        public int pageIndex;
        public bool isPublic;
    }
}
