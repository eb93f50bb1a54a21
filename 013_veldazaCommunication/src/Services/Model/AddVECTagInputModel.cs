/*
 * Request body for adding a tag: the id of the tag type it belongs to and the tag's name.
 */
namespace veldaza.Communication.Services.Model
{
    public class AddVECTagInputModel
    {
        public int typeId { get; set; }
        public string name { get; set; }
    }
}
