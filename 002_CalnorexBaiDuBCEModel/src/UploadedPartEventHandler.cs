namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    /// 断点续传中 上传部分成功事件
    /// </summary>
    public delegate void UploadedPartEventHandler(UploadedPartEventHandlerArgs args);
}
