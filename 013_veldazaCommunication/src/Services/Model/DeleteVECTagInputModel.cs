/*
 * Request body carrying only the id of the tag to delete.
 */
namespace veldaza.Communication.Services.Model
{
    public class DeleteVECTagInputModel
    {
        public int Id { get; set; }
    }
}
