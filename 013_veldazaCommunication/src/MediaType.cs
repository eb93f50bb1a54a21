namespace veldaza.Communication
{
    /// <summary>
    /// 媒介类型
    /// </summary>
    public enum MediaType
    {
        /// <summary>
        /// 空，预留
        /// </summary>
        Null=0,
        /// <summary>
        /// 动画
        /// </summary>
        Flash = 1,
        /// <summary>
        /// 3D动画
        /// </summary>
        U3d = 2,
        /// <summary>
        /// 视频
        /// </summary>
        Video = 3,
        /// <summary>
        /// 图片
        /// </summary>
        Picture = 4,
        /// <summary>
        /// 文档
        /// </summary>
        Document = 5,
        /// <summary>
        /// 其他
        /// </summary>
        Other = 6
    }
}
