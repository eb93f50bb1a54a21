namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// The wrapper of every reply of the course API (NewUrl): Result holds the payload and Error
    /// the failure, each as parsed JSON that the caller reads again through ToString.
    /// </summary>
    public class ApiResultModel
    {
        public bool Success { get; set; }
        public object Result { get; set; }
        public object Error { get; set; }
    }
}
