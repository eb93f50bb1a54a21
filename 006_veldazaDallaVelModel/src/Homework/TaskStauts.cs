namespace veldaza.DallaVel.Model.Homework
{
    /// <summary>State of a homework, as the platform numbers it; an edit sends it back unchanged.</summary>
    public enum TaskStauts
    {
    }
}
