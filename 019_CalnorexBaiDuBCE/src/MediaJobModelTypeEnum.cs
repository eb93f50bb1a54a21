using System;

namespace Calnorex.BaiDuBCE
{
    /// <summary>
    /// The enum is serializable so stored job records keep these numeric values; existing numbers
    /// must not change.
    /// </summary>
    [Serializable]
    public enum MediaJobModelTypeEnum
    {
        chapter = 0,
        /// <summary>
        /// 生产中通过章节等环节生产的的转码类视频任务
        /// </summary>
        s_product_chapter = 1,
        /// <summary>
        /// 新闻附件
        /// </summary>
        s_news_filemanager = 2,
        /// <summary>
        /// 云空间-资源库
        /// </summary>
        cloud_res = 3
    }
}
