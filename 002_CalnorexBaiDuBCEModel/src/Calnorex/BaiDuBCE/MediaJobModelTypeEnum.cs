/*
 * Serializable enumeration with four media job model type values.
 */
using System;

namespace Calnorex.BaiDuBCE
{
    [Serializable]
    public enum MediaJobModelTypeEnum
    {
        chapter,
        s_product_chapter,
        s_news_filemanager,
        cloud_res
   
    }
}
