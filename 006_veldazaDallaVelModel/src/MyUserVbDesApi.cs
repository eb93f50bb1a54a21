/*
 * Two settable values, UserId and macAdr, with no logic.
 */
namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 试验箱列表查询(入参)
    /// </summary>
    public class MyUserVbDesApi
    {
        public int UserId { get; set; }
        public string macAdr { get; set; }
    }
}
