using System.Collections.Generic;

namespace veldaza.DallaVel.Model.WebModel
{
    /// <summary>One page of the resource library: its resources and how many there are in all.</summary>
    public class GetVECResourcesOutputModel
    {
        public int Count { get; set; }
        public List<GetVECResourcesModel> List { get; set; }
    }
}
