/*
 * Request body carrying the id of an existing tag and its new name.
 */
namespace veldaza.Communication.Services.Model
{
    /// <summary>
    /// 编辑标签输入模型
    /// </summary>
    public class UpdateVECTagInputModel
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
