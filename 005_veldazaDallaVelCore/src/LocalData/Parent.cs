namespace veldaza.DallaVel.Core.LocalData
{
    /// <summary>
    /// 筛选数据项(专业、学科、系统), as the resource server lists them (no member is read or set
    /// in the tree)
    /// </summary>
    public class Parent
    {
    }
}
