namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 账单 (no member is read or set in the tree)
    /// </summary>
    public class UserBills
    {
    }
}
