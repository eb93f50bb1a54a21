namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// 请求返回结果
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ResultResponseModel<T>
    {
        /// <summary>
        /// 结果
        /// </summary>
        public T Result { get; set; }

        /// <summary>
        /// 请求是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 请求反馈消息
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// 是否未经授权的在线课堂请求
        /// </summary>
        public bool UnAuthorizedRequest { get; set; }
    }
}
