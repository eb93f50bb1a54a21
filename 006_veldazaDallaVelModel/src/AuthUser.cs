namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 用户权限验证 (no member is read or set in the tree)
    /// </summary>
    public class AuthUser
    {
    }
}
