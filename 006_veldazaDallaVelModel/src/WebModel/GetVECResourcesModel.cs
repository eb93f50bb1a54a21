namespace veldaza.DallaVel.Model.WebModel
{
    /// <summary>
    /// 共享资源库的资源, as a resource page lists it: the resource with its file hash and owner.
    /// ResInfo is built from it and hands it on as the resource to update.
    /// </summary>
    public class GetVECResourcesModel : VECResourcesPageModel
    {
        public string Hash { get; set; }
        public string ResOwner { get; set; }
    }
}
