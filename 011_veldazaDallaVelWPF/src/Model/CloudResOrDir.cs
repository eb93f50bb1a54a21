namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>A cloud resource or folder chosen for import: its id and whether it is a folder.</summary>
    public class CloudResOrDir
    {
        public int Id { get; set; }

        public int Type { get; set; }
    }
}
