namespace veldaza.Transmission
{
    /// <summary>State of an upload: waiting, uploading, paused, failed, done.</summary>
    public enum UploadStatus
    {
        等待上传,
        正在上传,
        已暂停,
        已失败,
        已完成
    }
}
