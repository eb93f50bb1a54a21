/*
 * Size units from B up to P, numbered 0 to 5 in increasing order.
 */
namespace veldaza.DallaVel.Core
{
    /// <summary>
    /// 文件大小单位
    /// </summary>
    public enum SizeUnitEnum
    {
        B = 0,
        K = 1,
        M = 2,
        G = 3,
        T = 4,
        P = 5,
    }
}
