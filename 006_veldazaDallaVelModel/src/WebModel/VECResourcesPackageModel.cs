namespace veldaza.DallaVel.Model.WebModel
{
    /// <summary>A package of the resource library.</summary>
    public class VECResourcesPackageModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
