/*
 * Generic wrapper pairing a result of any type with a success flag and an unauthorized-request
 * flag.
 */
namespace veldaza.Communication.Model
{
    public class AjaxResponseModel<T>
    {
        public AjaxResponseModel()
        {
        }

        /// <summary>
        /// Holds default(T) until set, e.g. null for reference types.
        /// </summary>
        public T Result { get; set; }

        public bool Success { get; set; }

        /// <summary>
        /// 是否未授权的请求
        /// </summary>
        public bool UnAuthorizedRequest { get; set; }
    }
}
