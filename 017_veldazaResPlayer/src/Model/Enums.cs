namespace veldaza.ResPlayer.Model
{
    /// <summary>
    /// 主菜单
    /// </summary>
    public enum MainItem
    {
        /// <summary>
        /// 播放器
        /// </summary>
        Player,
        /// <summary>
        /// 云平台
        /// </summary>
        Cloud,
        /// <summary>
        /// 任务
        /// </summary>
        Download,
    }

    /// <summary>
    /// 媒体类型
    /// </summary>
    public enum MediaType
    {
        /// <summary>
        /// Null is listed first, so it is the default (0) value of an unset MediaType.
        /// </summary>
        Null,
        /// <summary>
        /// flash
        /// </summary>
        Flash,
        /// <summary>
        /// U3D
        /// </summary>
        U3d,
        /// <summary>
        /// 视频
        /// </summary>
        Video,
        /// <summary>
        /// 图片
        /// </summary>
        Picture,
        /// <summary>
        /// 文档
        /// </summary>
        Document,
        /// <summary>
        /// 其它
        /// </summary>
        Other,
        /// <summary>
        /// HTML
        /// </summary>
        H5,
        /// <summary>
        /// pdf
        /// </summary>
        Pdf
    }

    /// <summary>
    /// 资源可见状态
    /// </summary>
    public enum SourceStatus
    {
        /// <summary>
        /// 所有
        /// </summary>
        ALL,
        /// <summary>
        /// 公有
        /// </summary>
        PUBLIC,
        /// <summary>
        /// 私有
        /// </summary>
        PRIVATE,
    }
}
