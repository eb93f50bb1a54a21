namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 权限 (no member is read or set in the tree)
    /// </summary>
    public class AuchTab
    {
    }
}
