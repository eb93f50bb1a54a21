/*
 * Generic wrapper that pairs a result value with success and unauthorized-request flags.
 */
namespace veldaza.PPTEditor
{
    public class AjaxResponseModel<T>
    {
        public T Result{ get; set; }

        public bool Success{ get; set; }

        public bool UnAuthorizedRequest{ get; set; }
    }
}
