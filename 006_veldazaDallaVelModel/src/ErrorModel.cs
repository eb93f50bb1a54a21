namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// The Error part of an ApiResultModel.
    /// </summary>
    public class ErrorModel
    {
        public string Message { get; set; }
    }
}
