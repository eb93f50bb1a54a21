namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 用户账单 (no member is read or set in the tree)
    /// </summary>
    public class UserBillsCount
    {
    }
}
