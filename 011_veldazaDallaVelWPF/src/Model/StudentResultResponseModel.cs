namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// Plain response holder. IsSuccess reports the outcome, and Message carries the accompanying
    /// text.
    /// </summary>
    public class StudentResultResponseModel
    {
        /// <summary>
        /// 请求是否成功
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 结果Id
        /// </summary>
        public int ResultId { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        public int ResultIndex { get; set; }

        /// <summary>
        /// 结果类型
        /// </summary>
        public string ResultType { get; set; }

        /// <summary>
        /// 请求信息
        /// </summary>
        public string Message { get; set; }
    }
}
