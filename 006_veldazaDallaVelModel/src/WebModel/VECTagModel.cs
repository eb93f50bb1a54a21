/*
 * A tag's Id, Name and numeric TagTypeId, with no logic.
 */
namespace veldaza.DallaVel.Model.WebModel
{
    /// <summary>
    /// 资源标签
    /// </summary>
    public class VECTagModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int TagTypeId { get; set; }
    }
}
