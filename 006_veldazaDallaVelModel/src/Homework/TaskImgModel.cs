namespace veldaza.DallaVel.Model.Homework
{
    /// <summary>An image of a homework: the uploaded file's id (0 before upload), address and hash.</summary>
    public class TaskImgModel
    {
        public int FileId { get; set; }
        public string Url { get; set; }
        public string Hash { get; set; }
    }
}
