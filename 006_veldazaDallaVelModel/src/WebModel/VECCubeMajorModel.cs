namespace veldaza.DallaVel.Model.WebModel
{
    /// <summary>A major of the course packages, as a major row copies it.</summary>
    public class VECCubeMajorModel
    {
    }
}
